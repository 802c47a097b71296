using UnityEngine;

/// <summary>
/// A character rig in the town: loaded from an entity's rig asset, it knows its tile and walking
/// speed and hands its "pick the next action" and click moments to the rigs manager that owns it.
/// </summary>
public class JuiceboxCharacterController : PririvanCharacterController
{
	public float TownWalkSpeed = 1f;
	public int XPos;
	public int YPos;

	private string key;
	private MapRigsManager manager;

	public static JuiceboxCharacterController LoadCharacter(AssetComponent asset)
	{
		GameObject rig = new GameObject(asset.Rig);
		JuiceboxCharacterController controller = rig.AddComponent<JuiceboxCharacterController>();
		controller.SkinName = asset.Rig;
		return controller;
	}

	public void Register(string key, MapRigsManager manager)
	{
		this.key = key;
		this.manager = manager;
	}

	public void FadeIn(float time)
	{
		this.updateCharAlpha(1f);
	}

	public void FadeOut(float time)
	{
		this.updateCharAlpha(0f);
	}

	public override void OnPickNextAction()
	{
		if (this.manager != null)
		{
			this.manager.PickNextActionForHero(this.key);
		}
	}

	public override void OnRigClick(string entityId)
	{
		if (this.manager != null)
		{
			this.manager.OnRigClick(entityId);
		}
	}
}
