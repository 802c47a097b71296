using System;

/// <summary>
/// The art of a fixture's states (AssetComponent.FixtureStates).
/// </summary>
[Serializable]
public class AssetFixtureStates
{
	public string Destroyed;
}
