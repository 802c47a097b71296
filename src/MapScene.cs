using UnityEngine;

/// <summary>
/// The scene that shows a town's map: one object a building of GameState.Map under
/// FixtureContainer, named by its entity id, labelled with its name.
/// </summary>
public class MapScene : BaseScene
{
	public const string NAME = "MapScene";

	public GameObject FixtureContainer;

	public override bool HUDEnabled { get { return true; } }

	/// <summary>
	/// Shakes the map by value units for duration seconds.
	/// </summary>
	public void ShakeCamera(float value, float duration)
	{
		iTween.ShakePosition(this.gameObject, iTween.Hash("amount", new Vector3(value, value, 0f), "time", duration));
	}

	public override void OnSceneIsAboutToBeShown()
	{
		this.RefreshAllInteractions();
	}

	/// <summary>
	/// Brings every fixture's object up to date with the game state: new buildings appear, sold
	/// ones go.
	/// </summary>
	public virtual void RefreshAllInteractions()
	{
		if (GameState.Map == null)
		{
			return;
		}
		foreach (Transform child in this.FixtureContainer.transform)
		{
			if (!GameState.Map.Fixtures.ContainsKey(child.name))
			{
				Destroy(child.gameObject);
			}
		}
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			Transform existing = this.FixtureContainer.transform.Find(fixture.EntityId);
			GameObject go = existing != null ? existing.gameObject : NGUITools.AddChild(this.FixtureContainer);
			go.name = fixture.EntityId;
			UILabel label = go.GetComponent<UILabel>() ?? go.AddComponent<UILabel>();
			int level = fixture.Upgrade != null ? fixture.Upgrade.UpgradeLevel : 1;
			label.text = JB.GetEntityFriendlyName(fixture.EntityTemplateId) + " " + JB.LocWithParams("building_level_label", Hash.Create("level", level.ToString()));
		}
	}
}
