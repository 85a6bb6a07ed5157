/*
 * Checks the game's pure time-label and win-star calculations against fixed inputs, with no scene
 * running. Each theory row gives an input and the exact output expected.
 */
using Xunit;

public class ModelRulesTests
{
	[Theory]
	[InlineData(125, "02:05")]
	[InlineData(3725, "01:02:05")]
	[InlineData(59, "00:59")]
	public void ConvertSecToString_splits_hours_only_from_an_hour_up(int seconds, string text)
	{
		// 3725 s is 1 h 2 min 5 s, so the hours field appears. 125 s and 59 s stay as minutes and
		// seconds.
		Assert.Equal(text, TimeCalculation.ConvertSecToString(seconds));
	}

	[Theory]
	[InlineData(3725.0, "01:02:05")]
	[InlineData(2 * 86400.0 + 5, "2 Days")]
	[InlineData(-1.0, "Expired")]
	public void GetTimerString_shows_the_clock_then_days_then_expired(double seconds, string text)
	{
		Assert.Equal(text, TimeCalculation.GetTimerString(seconds));
	}

	[Theory]
	[InlineData(0, 20, 3)]
	[InlineData(1, 10, 3)]
	[InlineData(0, 21, 2)]
	[InlineData(1, 20, 2)]
	[InlineData(2, 10, 2)]
	[InlineData(2, 11, 1)]
	[InlineData(3, 1, 1)]
	public void Win_stars_follow_the_heroes_lost_and_the_moves(int heroesDead, int moves, int stars)
	{
		// Set first because ATTACK_MOVES is static: both star calls below read the move count from
		// it. The static GetStars is given only the heroes lost. A row's value stays until the
		// next row overwrites it.
		CalculateWinStars.ATTACK_MOVES = moves;
		Assert.Equal(stars, new CalculateWinStars("10,20,30", heroesDead).CalculateStars());
		Assert.Equal(stars, CalculateWinStars.GetStars(heroesDead));
	}

	[Theory]
	[InlineData(5, 0, 0f, 3)]
	[InlineData(5, 2, 0f, 2)]
	[InlineData(4, 1, 0f, 2)]
	[InlineData(3, 2, 0f, 1)]
	[InlineData(2, 0, 0.6f, 3)]
	[InlineData(2, 1, 0.4f, 2)]
	[InlineData(1, 0, 0.5f, 1)]
	[InlineData(6, 0, 1f, 1)]
	public void Win_stars_by_team_size_follow_the_survivors_and_their_health(int team, int dead, float avgHealth, int stars)
	{
		// Rows with a large team score on survivors: 5 with none lost gives 3 stars, 5 with two
		// lost gives 2. Rows with small teams score on the average health: a team of 2 gives 3
		// stars at 0.6 and 2 at 0.4 with one lost.
		Assert.Equal(stars, new CalculateWinStars("", dead).CalculateStars(team, avgHealth));
	}
}
