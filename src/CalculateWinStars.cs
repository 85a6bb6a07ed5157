/*
 * Turns a battle result into a rating of 1 to 3 stars, either from heroes lost and the shared
 * static ATTACK_MOVES count, or from how many heroes survived and their average health.
 */
using UnityEngine;

public class CalculateWinStars  {
	private string[] m_strArrStarsLimit;
	private int [] m_iArrStarsLimit;
	private int heroesDeadCount;
	/// <summary>
	/// Shared by every instance and by GetStars, so it must be set before any rating is taken.
	/// </summary>
	public static int ATTACK_MOVES;

	public CalculateWinStars(string limitInString, int heroesDeadCount)
	{
		m_iArrStarsLimit = new int [3];
		this.heroesDeadCount = heroesDeadCount;
		m_iArrStarsLimit[0] =10;
		m_iArrStarsLimit[1] = 20;
		m_iArrStarsLimit[2] = 30;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||: 3 stars for no deaths within 20 moves or one death within
	/// 10; 2 for no deaths at all, one death within 20 or two within 10; otherwise 1. For example,
	/// 0 dead and 25 moves give 2.
	/// </summary>
	public int CalculateStars()
	{
		int heroesDead=heroesDeadCount;
		if ((heroesDead==0 ) && ATTACK_MOVES<= m_iArrStarsLimit[1] || ( heroesDead == 1 && ATTACK_MOVES <= m_iArrStarsLimit[0]))
			return 3;
		else if (heroesDead==0 || (heroesDead == 1 && ATTACK_MOVES <= m_iArrStarsLimit[1]) || (heroesDead == 2 && ATTACK_MOVES <= m_iArrStarsLimit[0]))
			return 2;
		return 1;
	}

	/// <summary>
	/// Same rule as CalculateStars() with the limits written inline, usable without an instance.
	/// </summary>
	public static int GetStars(int heroesDeadCount)
	{
		int heroesDead=heroesDeadCount;
		if ((heroesDead==0 ) && ATTACK_MOVES<= 20 || ( heroesDead == 1 && ATTACK_MOVES <= 10))
			return 3;
		else if (heroesDead==0 || (heroesDead == 1 && ATTACK_MOVES <= 20) || (heroesDead == 2 && ATTACK_MOVES <= 10))
			return 2;
		return 1;
	}

	/// <summary>
	/// Compares survivors with team size; for teams of 1 or 2 the average health also decides, and
	/// exactly 0.5 passes neither test, giving 1. Team sizes outside 1 to 5 always give 1.
	/// </summary>
	public int CalculateStars(int heroTotalCount, float avgHealth) {
		int heroesWell = heroTotalCount - heroesDeadCount;
		if (heroTotalCount == 5) {
			if (heroesWell == 5) return 3;
			else if (heroesWell <= 4 && heroesWell >= 3) return 2;
			else return 1;
		} else if (heroTotalCount == 4) {
			if (heroesWell == 4) return 3;
			else if (heroesWell == 3) return 2;
			else return 1;
		} else if (heroTotalCount == 3) {
			if (heroesWell == 3) return 3;
			else if (heroesWell == 2) return 2;
			else return 1;
		} else if (heroTotalCount == 2) {
			if (heroesWell == 2 && avgHealth > 0.5f) return 3;
			else if (heroesWell == 1 && avgHealth < 0.5f) return 2;
			else return 1;
		} else if (heroTotalCount == 1) {
			if (heroesWell == 1 && avgHealth > 0.5f) return 3;
			else if (heroesWell == 1 && avgHealth < 0.5f) return 2;
			else return 1;
		}
		return 1;
	}
}
