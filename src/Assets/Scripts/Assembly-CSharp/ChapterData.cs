/*
 * Holds one chapter's win and loss counts, timing and best score, keyed by game, stage and chapter
 * ids. For some stage ids the single best-score double packs a separate value per difficulty as
 * groups of decimal digits. SetScore writes those groups through SetNumber, and GetScore reads
 * them through GetNumber. ScoreRaw and SetScoreRaw move the packed value unchanged.
 */
using UnityEngine;

public class ChapterData
{
	public GameID GameId;

	public int StageId;

	public int ChapterId;

	public int Wins;

	public int Loses;

	public int GamesTillWin;

	private double maxScore;

	public System.DateTime maxScoreTimestamp;

	public float difficulty;

	public double duration;

	public System.DateTime updated_at;

	public bool isDirty;

	public ChapterData(GameID gameId, int stageId, int chapterId)
	{
		ChapterId = chapterId;
		StageId = stageId;
		GameId = gameId;
	}

	public void SetScoreRaw(double score)
	{
		maxScore = score;
	}

	public double ScoreRaw()
	{
		return maxScore;
	}

	/// <summary>
	/// Keeps only improvements: a score not above the current one for this difficulty is ignored,
	/// and difficulty 1 maps to group 0. Stages above 0 and stage -4 store one digit clamped to
	/// 0..3. Stage -2 stores three digits, so 1500 becomes 999. Stage -5 stores Wins + Loses in
	/// place of the score.
	/// </summary>
	public void SetScore(double score, GameManager.Difficulty difficulty)
	{
		if (score <= GetScore(difficulty))
		{
			return;
		}
		maxScoreTimestamp = System.DateTime.Now;
		if (StageId > 0 || StageId == -4)
		{
			maxScore = SetNumber((long)maxScore, Mathf.Clamp((int)score, 0, 3), 1L, (int)(difficulty - 1));
		}
		else if (StageId == -2)
		{
			maxScore = SetNumber((long)maxScore, (long)score, 3L, (int)(difficulty - 1));
		}
		else if (StageId == -5)
		{
			maxScore = Wins + Loses;
		}
		else
		{
			maxScore = score;
		}
	}

	public double GetScore(GameManager.Difficulty difficulty)
	{
		if (StageId > 0 || StageId == -4)
		{
			return Mathf.Clamp(GetNumber((long)maxScore, 1, (int)(difficulty - 1)), 0, 3);
		}
		if (StageId == -2)
		{
			return GetNumber((long)maxScore, 3, (int)(difficulty - 1));
		}
		return maxScore;
	}

	private static void Test()
	{
		long num = 0L;
		int digits = 2;
		int num2 = 5;
		int num3 = 100;
		System.Random random = new System.Random();
		long[] array = new long[num2];
		for (int i = 0; i < 1000; i++)
		{
			long num4 = random.Next(num2);
			long num5 = random.Next(num3);
			num = SetNumber(num, num5, digits, num4);
			array[num4] = num5;
			for (int j = 0; j < array.Length; j++)
			{
				if (array[j] != GetNumber(num, digits, j))
				{
					Debug.LogError("Wrong");
				}
			}
		}
	}

	/// <summary>
	/// Reads the group at index, each group digits wide. With digits 1 and index 2, 10^3 = 1000, so
	/// 4213 % 1000 = 213 and 213 / 100 = 2.
	/// </summary>
	private static long GetNumber(long score, int digits, long index)
	{
		int num = 1;
		for (int i = 0; i < digits; i++)
		{
			num *= 10;
		}
		long num2 = 1L;
		for (int j = 0; j < index + 1; j++)
		{
			num2 *= num;
		}
		long num3 = score % num2;
		num3 /= num2 / num;
		return num3;
	}

	/// <summary>
	/// Clears the target group, caps score at 10^digits - 1 and adds it shifted into place. For
	/// digits 3 and index 1 on 5007, 5000 is removed and 42 * 1000 is added, giving 42007.
	/// </summary>
	private static long SetNumber(long currentScore, long score, long digits, long index)
	{
		int num = 1;
		for (int i = 0; i < digits; i++)
		{
			num *= 10;
		}
		long num2 = 1L;
		for (int j = 0; j < index + 1; j++)
		{
			num2 *= num;
		}
		long num3 = currentScore % num2;
		num3 /= num2 / num;
		num3 *= num2 / num;
		currentScore -= num3;
		score = System.Math.Min(score, num - 1);
		for (int k = 0; k < index; k++)
		{
			score *= num;
		}
		return currentScore + score;
	}
}
