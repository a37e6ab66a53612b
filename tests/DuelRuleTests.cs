using System.Reflection;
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
}
