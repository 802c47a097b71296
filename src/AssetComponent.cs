/// <summary>
/// The art of an entity: icons, profile and promo pictures, its rig and its fixture states.
/// </summary>
public class AssetComponent : BaseComponent
{
	public string Icon;
	public string FramedIcon;
	public string Profile;
	public string Promo;
	public string Rig;
	public AssetFixtureStates FixtureStates;
	public FixtureBone[] Bones;

	public FixtureBone GetFixtureBone(string name)
	{
		return this.Bones == null ? null : System.Array.Find(this.Bones, bone => bone.Name == name);
	}
}
