/*
 * Checks that a flyup message is made under the HUD root, shows its text in the error colour,
 * rises over frames and then removes itself, with the UI set up without a server.
 */
using UnityEngine;
using Xunit;

// The engine is one static scene: tests that run frames share one collection, so they never run at once.
[Collection("Engine")]
public class UITests
{
	private static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Step();
		}
	}

	private static GameObject SetUpUI()
	{
		Engine.Reset();
		ServiceLocator.ResourceCache = new ResourceCache();
		ServiceLocator.SoundManager = new SoundManager();
		ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
		ServiceLocator.UIManager = new GameObject("Game").AddComponent<UIManager>();
		return ServiceLocator.HUDUIRoot;
	}

	[Fact]
	public void FlyupTextRisesAndGoes()
	{
		GameObject root = SetUpUI();
		ServiceLocator.UIManager.ShowFlyupText("Not enough gold", FlyupTextBehavior.ERROR);
		Frames(2);
		FlyupTextBehavior flyup = root.GetComponentInChildren<FlyupTextBehavior>();
		Assert.Equal("Not enough gold", flyup.Text.text);
		Assert.Equal(FlyupTextBehavior.ERROR, flyup.Text.color);
		float startY = flyup.transform.localPosition.y;
		Frames(10);
		Assert.True(flyup.transform.localPosition.y > startY);
		// Steps until no flyup is left, with 600 frames as a bound, so a flyup that never goes
		// makes the test fail instead of hang.
		for (int i = 0; i < 600 && root.GetComponentInChildren<FlyupTextBehavior>() != null; i++)
		{
			Engine.Step();
		}
		Assert.Null(root.GetComponentInChildren<FlyupTextBehavior>());
	}
}
