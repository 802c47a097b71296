/*
 * A plain data holder for one quest narration step: who speaks, what is shown and heard, camera
 * shake settings, text keys, and optional decision choices, with no behavior of its own.
 */
using System;

public class QuestNarrationElement {

	public string Actor;
	public string Resource;
	public bool IsVillian;
	public bool ShakeCamera;
	public double ShakeCameraAmount;
	public double ShakeCameraTime;
	public string Emotion;
	public string SoundAsset;
	public double Quantity;
	public double Duration;
	public bool FacesLeft;
	public bool SoloNarrator;
	public bool PreventSkip;
	public string TitleKey;
	public string BodyKey;
	public string ButtonTextKey;
	public QuestNarrationElement.NarrationType Type;
	public DecisionOption[] DecisionOptions;

	/// <summary>
	/// The step kind is chosen by this value rather than by which fields happen to be filled in.
	/// </summary>
	public enum NarrationType {
		HeroNarrative,
		ItemNarrative,
		DescribeNarrative,
		GameRuleNarrative
	}
}
