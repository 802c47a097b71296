// Stand-in for the Spine runtime's skeleton data: a skeleton's slots and their names.
using System.Collections.Generic;

namespace Spine
{
	public class SlotData
	{
		public string Name;
		public SlotData(string name) { this.Name = name; }
	}

	public class Slot
	{
		public SlotData Data;
		// Not stock Spine: the project's mark for slots whose attachment the game swaps itself.
		public bool IsCustom;
		public Slot(SlotData data) { this.Data = data; }
	}

	public class Skeleton
	{
		public List<Slot> Slots = new List<Slot>();
	}
}
