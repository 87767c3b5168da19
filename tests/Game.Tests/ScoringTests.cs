/*
 * Scene tests that pin down the dive scoring rules by exact numbers. Land sets the main zombie's
 * final rotation and turn count, lets it compute its landing angle, then builds a ScoreData from
 * that zombie and a requirement set, so each score reflects the zombie's state at the moment it is
 * built. Later tests cover bribe and skip prices, biscuit and XP rewards, and the friend-mode win
 * streak. Several of them change a value on the live competition or platform and read the result
 * again. Values written to the zombie or to PlayerPrefs carry into later calls in the same test.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ScoringTests : SceneTest
{
	/// <summary>A header: a clockwise half turn, 20 judge points required.</summary>
	static ScoreRequirements Header()
	{
		return new ScoreRequirements { spinRequired = 180, spinIsClockwise = true, requiredJudgePoints = 20 };
	}

	/// <summary>The zombie's dive ending at this tilt from upright (180 is head first, straight down) after this much turning.</summary>
	static ScoreData Land(ScoreRequirements requirements, float tilt, float clockwise = 180, bool inOil = true)
	{
		// The flight flag is raised only around CalculateLandingAngle and lowered again before
		// ScoreData reads the zombie.
		ZombieControl z = ZombieControl.main;
		z.isInFlight = true;
		z.transform.rotation = Quaternion.Euler(0, 0, tilt);
		z.totalClockwiseRotation = clockwise;
		z.CalculateLandingAngle();
		z.isInFlight = false;
		return new ScoreData(z, requirements, inOil);
	}

	static int[] Parts(ScoreData s)
	{
		// The order is scaling angle, targeted angle, somersaults, smashed objects, head popoff,
		// then the total.
		return new[] { s.rawScoreFromScalingAngle, s.rawScoreFromTargetedAngle, s.rawScoreFromSomersaults, s.rawScoreFromObjectsSmashed, s.rawScoreFromHeadPopoff, s.rawScore };
	}

	[Fact]
	public void RequirementsTotalTheirPointsScaleTheRequiredScoreAndKeepOneSpinDirection()
	{
		ScoreRequirements r = new ScoreRequirements { requiredJudgePoints = 20 };
		// Three judges give at most 30 points, so 20 required points need 10000 × 20 / 30 ≈ 6667
		// raw points.
		Assert.Equal((10000, 6667, 5000), (r.totalPotentialPoints, r.requiredRawScore, r.recommededRawScore));
		Assert.True(r.requireSpinTrick && r.requireLandingAngle && !r.requireTargetedLandingAngle && !r.requireSmashObjects && !r.requireHeadPopoff);
		r.headPopoffPointValue = 2000;
		r.landingAngleTargetRangePointValue = 1000;
		r.smashObjectsPointValue = 500;
		// Each nonzero extra adds to the pool and makes its part required: 10000 + 2000 + 1000 +
		// 500 = 13500, and 13500 × 20 / 30 = 9000.
		Assert.Equal((13500, 9000), (r.totalPotentialPoints, r.requiredRawScore));
		Assert.True(r.requireHeadPopoff && r.requireTargetedLandingAngle && r.requireSmashObjects);
		Assert.Equal(new[] { false, true, false, true, false }, new float[] { 90, 180, 360, 540, 270 }.Select(spin => new ScoreRequirements { spinRequired = spin }.isHeader));

		// Setting one direction's level clears the other. CW 0 leaves a 180 counterclockwise spin,
		// CW 360 zeroes CCW, and clearing both leaves no spin requirement.
		r.requiredCWLevel = 0;
		Assert.Equal((180f, false), (r.spinRequired, r.spinIsClockwise));
		r.requiredCWLevel = 360;
		Assert.Equal((360f, 0f, true), (r.requiredCWLevel, r.requiredCCWLevel, r.spinIsClockwise));
		r.requiredCCWLevel = 0;
		Assert.Equal(360, r.spinRequired);
		r.requiredCWLevel = 0;
		Assert.Equal(0, r.spinRequired);

		// With no index saved yet, every read of a platform's requirements gives the same set.
		CompetitionPlatform platform = new CompetitionPlatform { allRequirements = new[] { r, Header(), new ScoreRequirements(), new ScoreRequirements() } };
		ScoreRequirements first = platform.requirements;
		Assert.All(Enumerable.Range(0, 8), i => Assert.Same(first, platform.requirements));
	}

	[Fact]
	public void TheRawScoreAddsTheAngleTargetSpinAndHeadPartsOfADiveInTheOil()
	{
		BeginDive(Header());
		ZombieControl.main.smashedObjectsCount = 5;
		// The angle part falls off linearly over 90 degrees from head first. Being 45 degrees off
		// gives 5000 × 45/90 = 2500, and landing upright gives nothing.
		Assert.Equal(new[] { 5000, 0, 5000, 0, 0, 10000 }, Parts(Land(Header(), 180)));
		Assert.Equal(new[] { 2500, 0, 5000, 0, 0, 7500 }, Parts(Land(Header(), 135)));
		Assert.Equal(new[] { 0, 0, 5000, 0, 0, 5000 }, Parts(Land(Header(), 0)));
		// Turning 450 degrees loses the spin part, and landing outside the oil zeroes every part.
		Assert.Equal(new[] { 5000, 0, 0, 0, 0, 5000 }, Parts(Land(Header(), 180, 450)));
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, Parts(Land(Header(), 180, 180, false)));

		ScoreRequirements target = Header();
		target.landingAngleTargetRangePointValue = 1000;
		target.headPopoffPointValue = 2000;
		// Being 20 degrees off gives 5000 × 70/90 ≈ 3889, and the target bonus is earned here but
		// not at 135 degrees.
		Assert.Equal(new[] { 3889, 1000, 5000, 0, 0, 9889 }, Parts(Land(target, 160)));
		// The head is removed and a frame run before scoring, and the popoff part then pays its
		// full 2000.
		ZombieControl.main.head.GetComponent<StumpGraphics>().RemoveHead();
		Engine.RunFrames(1);
		Assert.Equal(new[] { 2500, 0, 5000, 0, 2000, 9500 }, Parts(Land(target, 135)));
	}

	[Fact]
	public void JudgesSplitThePointsTheRawScoreEarnsAndPassAtTheRequiredPointsWithTheExtrasInTheOil()
	{
		BeginDive(Header());
		ScoreData full = Land(Header(), 180), tilted = Land(Header(), 135), wrongEnd = Land(Header(), 0), dry = Land(Header(), 180, 180, false);
		// Judge totals follow the raw score out of 10000. A raw score of 7500 gives 22.5, shown as
		// 23, and 5000 gives 15. A dry dive with no raw score still gets 1.
		Assert.Equal(new[] { 30, 23, 15, 1 }, new[] { full, tilted, wrongEnd, dry }.Select(s => s.totalJudgeScore));
		Assert.Equal(new[] { 10, 10, 10 }, full.judges);
		// A count past the number of judges sums them all, while a count of 2 sums only the first
		// two.
		Assert.Equal((23, 23), (tilted.judges.Sum(), tilted.GetPartialJudgeScore(5)));
		Assert.All(tilted.judges, j => Assert.InRange(j, 6, 10));
		Assert.Equal(tilted.judges[0] + tilted.judges[1], tilted.GetPartialJudgeScore(2));
		Assert.True(full.WasJumpPassed() && tilted.WasJumpPassed() && !wrongEnd.WasJumpPassed() && !dry.WasJumpPassed());
		// This flag is expected to be set after the failed dives checked just before.
		Assert.True(InGameMenuController.main.previousJumpFailedByDirection);
		ScoreRequirements exact = Header();
		exact.requiredJudgePoints = 23;
		// Being 41 degrees off gives 5000 × 49/90 ≈ 2722, plus 5000 for the spin, for 7722 raw
		// points. The judges score that at exactly the required 23, so reaching the requirement
		// passes.
		ScoreData atThreshold = Land(exact, 139);
		Assert.Equal(23, atThreshold.totalJudgeScore);
		Assert.True(atThreshold.WasJumpPassed());

		ScoreRequirements smash = Header();
		smash.smashObjectsPointValue = 1;
		// With smash points required, two smashed objects fail and three pass, but not outside the
		// oil.
		ZombieControl.main.smashedObjectsCount = 2;
		Assert.False(Land(smash, 180).WasJumpPassed());
		ZombieControl.main.smashedObjectsCount = 3;
		Assert.True(Land(smash, 180).WasJumpPassed());
		Assert.False(Land(smash, 180, 180, false).WasJumpPassed());
		ScoreRequirements head = Header();
		head.headPopoffPointValue = 1;
		// The head is still on, so a required popoff fails the jump.
		Assert.False(Land(head, 180).WasJumpPassed());
	}

	[Fact]
	public void ABribeCostsMoreEachTimeOnADiveRoundedAtEachStepAndASkipCostsMoreHigherUp()
	{
		DiveScene dive = BuildDive(Header());
		StandardCompetition c = dive.competition;
		CompetitionPlatform platform = c.sequence.allPlatforms[0];
		System.Func<int[]> costs = () => new[] { 0, 1, 2, 3 }.Select(n => { c.timesBribedThisJump = n; return c.CalculateCurrentBribeCost(); }).ToArray();
		// Each bribe multiplies the previous cost and rounds, so 144 × 1.2 = 172.8 becomes 173.
		Assert.Equal(new[] { 100, 120, 144, 173 }, costs());
		platform.bribeCost = 150;
		platform.bribeMultiplier = 1.5f;
		// Rounding at each step matters here: 337.5 rounds to 338, and 338 × 1.5 = 507, where
		// 337.5 × 1.5 would give 506.
		Assert.Equal(new[] { 150, 225, 338, 507 }, costs());
		c.timesBribedThisJump = 0;
		Assert.Equal(new[] { 150 }, c.GetBribeOptions().Select(o => o.biscuitsRequired));
		c.sequence.allPlatforms = new[] { platform, platform, platform };
		// With one platform only the bribe is offered. More platforms add a skip, which is priced
		// higher from a later start index.
		Assert.Equal(new[] { 150, 200 }, c.GetBribeOptions().Select(o => o.biscuitsRequired));
		c.currentStartIndex = 1;
		Assert.Equal(new[] { 150, 350 }, c.GetBribeOptions().Select(o => o.biscuitsRequired));
	}

	[Fact]
	public void BiscuitsFollowTheNeedleCurveTimesTheBakerAndThePlatformAndBringATenthInXP()
	{
		DiveScene dive = BuildDive(Header());
		System.Func<int[]> rewards = () => new float[] { 0, 178, 206, 234, 262, 300 }.Select(Score.main.GetBiscuitReward).ToArray();
		// Needle values up to 178 pay nothing, and 262 and 300 both pay the top 50.
		Assert.Equal(new[] { 0, 0, 10, 25, 50, 50 }, rewards());
		Score.hasBiscuitBaker = true;
		Assert.Equal(new[] { 0, 0, 30, 75, 150, 150 }, rewards());
		Score.hasBiscuitBaker = false;
		dive.competition.sequence.allPlatforms[0].biscuitRewardMultiplier = 1.5f;
		// The platform multiplier applies after the curve, so 25 × 1.5 = 37.5 gives 38.
		Assert.Equal(new[] { 0, 0, 15, 38, 75, 75 }, rewards());
		// XP is a tenth of the biscuits, rounded so that 1.5 and 2.5 both give 2.
		Assert.Equal(new[] { 1, 2, 2, 4, 5 }, new[] { 14, 15, 25, 44, 50 }.Select(Score.CalculateXPAddedFromBiscuits));
	}

	[Fact]
	public void TheWinStreakIsCappedByLevelStepsThroughItsValuesAddsItsPercentToPassesAndPricesTheBoost()
	{
		BeginDive(new ScoreRequirements { spinRequired = 0, requiredJudgePoints = 20 });
		FriendModeWinStreak streak = Make<FriendModeWinStreak>("Win Streak");
		// Inputs of 50 and above all give 15, and negative inputs still give a bonus.
		Assert.Equal(new[] { 4, 2, 4, 4, 6, 8, 10, 12, 15, 15 }, new[] { -5, -1, 0, 4, 5, 9, 17, 32, 50, 99 }.Select(FriendModeWinStreak.GetWinStreakBonus));
		// Stepping past the top value of 15 goes back to 2.
		Assert.Equal(new[] { 2, 10, 15, 2 }, new[] { 1, 8, 12, 15 }.Select(s => { streak.currentWinStreak = s; return streak.GetNextWinStreak(); }));
		Assert.Equal(new[] { 1, 1, 6 }, new[] { 1, 2, 8 }.Select(s => { streak.currentWinStreak = s; return streak.GetPreviousWinStreak(); }));
		// In this scene the streak counts as maxed from 4 upward.
		Assert.Equal(new[] { false, true, true }, new[] { 2, 4, 6 }.Select(s => { streak.currentWinStreak = s; return streak.IsWinStreakMaxed(); }));

		ScoreData pass = new ScoreData(ZombieControl.main, new ScoreRequirements { spinRequired = 0, requiredJudgePoints = 20 });
		// A requirement of 31 points is above the 30 that three judges can give, so this data
		// never passes.
		ScoreData fail = new ScoreData(ZombieControl.main, new ScoreRequirements { spinRequired = 0, requiredJudgePoints = 31 });
		streak.currentWinStreak = 8;
		// A streak of 8 adds 800 to a pass and nothing to a fail, while a streak of 1 adds
		// nothing.
		Assert.Equal((800, 0), (FriendModeWinStreak.CalculateScoreBonus(pass), FriendModeWinStreak.CalculateScoreBonus(fail)));
		streak.currentWinStreak = 1;
		Assert.Equal(0, FriendModeWinStreak.CalculateScoreBonus(pass));

		Assert.Equal(0, streak.GetBoostStreakPrice());
		PlayerPrefs.SetInt("HasBoostedWinStreakBefore", 1);
		// The first boost is free, and once the flag is saved it costs 14.
		Assert.Equal(14, streak.GetBoostStreakPrice());
		int now = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
		// The purchase time is stored in Unix seconds. A purchase 3500 seconds ago still counts as
		// boosted, and the boost lifts the cap so a streak of 6 is no longer maxed.
		PlayerPrefs.SetInt("LatestWinStreakBoostPurchase", now - 3500);
		streak.currentWinStreak = 6;
		Assert.True(streak.IsWinStreakBoosted() && !streak.IsWinStreakMaxed());
		// At 3700 seconds the boost has lapsed, and a streak of 6 is maxed again.
		PlayerPrefs.SetInt("LatestWinStreakBoostPurchase", now - 3700);
		Assert.True(!streak.IsWinStreakBoosted() && streak.IsWinStreakMaxed());
	}
}
