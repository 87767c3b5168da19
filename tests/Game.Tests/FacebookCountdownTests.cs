/*
 * Checks the weekly reset arithmetic. Week identifiers change exactly at the reset instant and
 * stay the same for the seven days after it. The time left counts down to the next reset.
 */
using System;
using Xunit;

public class FacebookCountdownTests : SceneTest
{
	[Fact]
	public void TheWeekChangesExactlyAtTheResetAndTheTimeUntilItIsPositiveBefore()
	{
		DateTime reset = new DateTime(2024, 1, 8, 0, 0, 0, DateTimeKind.Utc);
		DateTime justBefore = reset.AddTicks(-1);
		Assert.Equal(FacebookCountdown.WeekIdentifierAt(reset.AddDays(-7)), FacebookCountdown.WeekIdentifierAt(justBefore));
		Assert.NotEqual(FacebookCountdown.WeekIdentifierAt(justBefore), FacebookCountdown.WeekIdentifierAt(reset));
		Assert.Equal(FacebookCountdown.WeekIdentifierAt(reset), FacebookCountdown.WeekIdentifierAt(reset.AddDays(7).AddTicks(-1)));
		Assert.Equal(TimeSpan.FromTicks(1), FacebookCountdown.TimeUntilResetAt(justBefore));
		// 2.5 days before a reset leaves exactly 2.5 days. At the reset itself the next one is a
		// full 7 days away, so the value always lies in (0, 7 days].
		Assert.Equal(TimeSpan.FromDays(2.5), FacebookCountdown.TimeUntilResetAt(reset.AddDays(-2.5)));
		Assert.Equal(TimeSpan.FromDays(7), FacebookCountdown.TimeUntilResetAt(reset));

		// With no clock in the scene, the game's own calls still answer (one is made on demand).
		TimeSpan left = FacebookCountdown.CalculateTimeUntilReset();
		Assert.InRange(left, TimeSpan.FromTicks(1), TimeSpan.FromDays(7));
		Assert.Equal(FacebookCountdown.WeekIdentifierAt(DateTime.UtcNow), FacebookCountdown.main.GetWeekIdentifier());
	}
}
