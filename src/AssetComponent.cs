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
}
