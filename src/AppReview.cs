using UnityEngine;

/// <summary>
/// Asks the player to rate the app. There is no store review dialog here: the prompt is recorded
/// (stats and a setting, so it is asked once).
/// </summary>
public class AppReview
{
	public void PromptAppReview()
	{
		if (PlayerPrefs.GetInt("AppReviewPrompted", 0) == 1) return;
		PlayerPrefs.SetInt("AppReviewPrompted", 1);
		ServiceLocator.Stats.Count("app_review", "prompt");
	}
}
