using System.Reflection;
using UnityEngine;
using Xunit;
using static DuelScene;

public class DuelRuleTests : EngineTest {
	// A shield takes shieldBlockRatio off the push; the beam stops at paramLimit on the defender's end and the attacker wins.
	[Fact]
	public void Attack_ShieldHalvesPush_BeamStopsAtLimit_AttackerWins() {
		MagicFightManager fight = Fight(true, true, 0, 0);
		Run(0.1f);
		DuelCharacter left = Duelist(FightSide.Left), right = Duelist(FightSide.Right);
		EnergyBeam beam = fight.EnergyBeam;
		left.Attack(1f);
		Assert.Equal(0.5f + fight.paramPerCharge, beam.param, 4);
		typeof(DuelCharacter).GetField("shieldTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(right, 1f);
		left.Attack(1f);
		Assert.Equal(0.5f + (2f - right.shieldBlockRatio) * fight.paramPerCharge, beam.param, 4);
		right.Attack(3f);
		Assert.True(fight.IsFighting);
		right.Attack(100f);
		Assert.False(fight.IsFighting);
		Assert.Equal(fight.paramLimit, beam.param);
		left.Attack(100f);
		Assert.Equal(fight.paramLimit, beam.param);
	}

	// Both halves share the middle vertex and keep at least two points whatever param is.
	[Theory]
	[InlineData(0.5f, 11, 10)]
	[InlineData(0.3f, 7, 14)]
	[InlineData(0f, 2, 19)]
	[InlineData(1f, 19, 2)]
	public void LeftAndRightCount_SplitTwentyPointsAtParam(float param, int leftCount, int rightCount) {
		EnergyBeam beam = new GameObject("Beam").AddComponent<EnergyBeam>();
		beam.param = param;
		Assert.Equal(leftCount, beam.LeftCount);
		Assert.Equal(rightCount, beam.RightCount);
	}

	// A new block adds its time to what the orb has left.
	[Fact]
	public void BlockActivate_StacksTime() {
		Managers();
		DuelCharacter left = Character(FightSide.Left, -10f, true, 0), right = Character(FightSide.Right, 10f, true, 0);
		EnergyBeam beam = Beam(left.character, right.character, false);
		beam.SetActive(true);
		beam.BlockActivate(1f, Color.white);
		Run(0.5f);
		beam.BlockActivate(1f, Color.white);
		Run(1.2f);
		Assert.True(beam.BlockEnabled);
		Run(0.4f);
		Assert.False(beam.BlockEnabled);
	}

	// The bump travels from its own side's end at speed and fades with age; nothing on the other side.
	[Fact]
	public void EnergyBeamShot_BumpTravelsFromItsSideAndFades() {
		EnergyBeamShot shot = new EnergyBeamShot(1f, 2f, 0.8f, FightSide.Right);
		Assert.True(shot.Update(0.25f));
		Assert.Equal(0.6f, shot.Eval(FightSide.Right, 0.5f), 4);
		Assert.Equal(0.3f, shot.Eval(FightSide.Right, 0.45f), 4);
		Assert.Equal(0f, shot.Eval(FightSide.Right, 0.1f));
		Assert.Equal(0f, shot.Eval(FightSide.Left, 0.5f));
		Assert.False(shot.Update(0.75f));
	}
}
