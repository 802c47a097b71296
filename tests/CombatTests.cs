using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CombatTests
{
	private static Requirement Req(string type, string checkType, int value = 0, string stringValue = null)
	{
		return Requirement.Create(new Dictionary<string, object> { { "Type", type }, { "CheckType", checkType }, { "Value", (long)value }, { "StringValue", stringValue } });
	}

	[Fact]
	public void CombatPhaseProgressAndRoundRequirementsReadTheCombatState()
	{
		Engine.Reset();
		Dictionary<string, object> state = new Dictionary<string, object> { { "CurrentPhase", "Siege" }, { "Progress", 0.5 }, { "CurrentRound", 3L } };

		Requirement phase = Req("CombatPhaseRequirement", "==", 0, "Siege");
		Assert.True(phase.Check(state));
		Assert.False(Req("CombatPhaseRequirement", ">=", 0, "Siege").Check(state));
		Assert.False(phase.Check(new Dictionary<string, object>()));

		Assert.True(Req("CombatRequirement", "<", 1).Check(state));
		Assert.False(Req("CombatRequirement", ">=", 1).Check(state));

		Requirement round = Req("CombatRoundRequirement", ">=", 3);
		Assert.True(round.Check(state));
		Assert.False(Req("CombatRoundRequirement", ">", 3).Check(state));
		Assert.False(round.Check(null));
		Assert.Equal(0, round.Delta(state));
		Assert.Equal(JB.Loc("requirement_undefined"), round.GetLocalizedString());
	}
}
