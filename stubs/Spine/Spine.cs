// Stand-in for the Spine runtime's skeleton data: a skeleton's slots and their names.
using System.Collections.Generic;

namespace Spine
{
	public class SlotData
	{
		public string Name;
	}

	public class Slot
	{
		public SlotData Data;
		// Not stock Spine: the project's mark for slots whose attachment the game swaps itself.
		public bool IsCustom;
	}

	public class Skeleton
	{
		public List<Slot> Slots = new List<Slot>();
	}
}
