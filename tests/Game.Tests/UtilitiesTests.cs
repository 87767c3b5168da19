/*
 * Calls the Utilities helpers directly with fixed inputs and known answers: eased lerps,
 * MoveTowards overloads, random picking, turn-count text, Bezier points and layer masks.
 */
using UnityEngine;
using Xunit;

public class UtilitiesTests : SceneTest
{
	[Fact]
	public void EachLerpEndsExactlyAtItsTarget()
	{
		Vector3 a = new Vector3(2, 2, 2), b = new Vector3(1, 1, 1);
		foreach (LerpType type in new[] { LerpType.Sinerp, LerpType.Berp })
		{
			// Float and Vector3 overloads must hit 0 and 1 exactly, with no easing error.
			Assert.Equal(0f, Utilities.LerpWithType(type, 0, 180, 0f));
			Assert.Equal(180f, Utilities.LerpWithType(type, 0, 180, 1f));
			Assert.Equal(a, Utilities.LerpWithType(type, a, b, 0f));
			Assert.Equal(b, Utilities.LerpWithType(type, a, b, 1f));
		}
		// Sinerp eases out (past half way at half time); Berp passes its target before settling.
		Assert.True(Utilities.LerpWithType(LerpType.Sinerp, 0, 180, 0.5f) > 90f);
		Assert.True(Utilities.LerpWithType(LerpType.Berp, 0, 180, 0.4f) > 180f);
	}

	[Fact]
	public void MoveTowardsNeverOvershoots()
	{
		Assert.Equal(1.5f, Utilities.MoveTowards(1f, 3f, 0.5f));
		Assert.Equal(3f, Utilities.MoveTowards(2.8f, 3f, 0.5f));
		// An infinite step lands on the target, not past it.
		Assert.Equal(-3f, Utilities.MoveTowards(0f, -3f, float.PositiveInfinity));
		Assert.Equal(7, Utilities.MoveTowards(5, 7, 10));
		Assert.Equal(4, Utilities.MoveTowards(9, 0, 5));
		// The four-billion gap does not fit an int; the expected 100 million needs the 2.1 billion
		// step added to -2 billion without overflow.
		Assert.Equal(100000000, Utilities.MoveTowards(-2000000000, 2000000000, 2100000000));
		// A step of 1 along (3,4,0), length 5, gives (0.6,0.8,0); Unity's == compares
		// approximately.
		Assert.True(Utilities.MoveTowards(Vector3.zero, new Vector3(3, 4, 0), 1f) == new Vector3(0.6f, 0.8f, 0));
	}

	[Fact]
	public void PicksAndTurnCounterTexts()
	{
		Assert.Equal(string.Empty, Utilities.ChooseRandom(null));
		Assert.Equal(string.Empty, Utilities.ChooseRandom(new string[0]));
		Assert.Equal("only", Utilities.ChooseRandom(new[] { "only" }));
		// Counts half turns rounded down, ignoring sign: 719 holds three halves, shown as 1 1/2.
		Assert.Equal("0", Utilities.TurnCounterString(179f));
		Assert.Equal("1/2", Utilities.TurnCounterString(180f));
		Assert.Equal("1", Utilities.TurnCounterString(-360f));
		Assert.Equal("1 1/2", Utilities.TurnCounterString(719f));
	}

	[Fact]
	public void BezierEndsOnItsEndPointsAndLayersTestAgainstTheMask()
	{
		Vector3[] points = { new Vector3(0, 0, 1), new Vector3(1, -0.5f, 1), new Vector3(2, 0, 1) };
		Assert.Equal(points[0], Utilities.Bezier(points, 0f));
		Assert.Equal(points[2], Utilities.Bezier(points, 1f));
		// At t=0.5 the three points weigh 1/4, 1/2 and 1/4, so y is -0.5/2 = -0.25.
		Assert.True(Utilities.Bezier(points, 0.5f) == new Vector3(1, -0.25f, 1));
		Assert.True(Utilities.IsInLayerMask(3, 1 << 3));
		Assert.False(Utilities.IsInLayerMask(4, 1 << 3));
	}
}
