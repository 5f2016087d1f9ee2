/*
 * Tracks one arcade run's score and statistics and turns them into a final score, up to three
 * bonuses and a gem payout. ArcadeStart creates the shared current grader, and callers such as
 * DeathReporter feed it spawns, kills, misses, combos and blitzes while it is current. ArcadeEnd
 * then moves it to last for reading after the run. FinalScore and Gems pick the bonuses on first
 * use and reuse them afterwards. The static tables give each bonus its localization key, icon and
 * reward points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArcadeGrader
{
	public static readonly Dictionary<MagicBonuses, string> BonusNames;
	public static readonly Dictionary<MagicBonuses, Icon> BonusIcon;
	public static readonly Dictionary<MagicBonuses, int> BonusReward;
	public int MissedCount;
	public int Spawns;
	public int BasicScore;
	public int Waves;
	public enum Magic
	{
		Freeze,
		Party,
		Teleport
	}

	/// <summary>
	/// Each value is the number of points ReportBlitz adds to BasicScore for that blitz level.
	/// </summary>
	public enum Blitz
	{
		None = 1,
		Blitz2 = 15,
		Blitz3 = 25,
		Blitz4 = 50,
		Blitz5 = 75,
		Blitz6 = 100,
		Blitz7 = 150
	}

	/// <summary>
	/// Each value is the number of points ReportCombo adds to BasicScore for that combo level.
	/// </summary>
	public enum Combo
	{
		None = 1,
		Combo3 = 5,
		Combo4 = 10,
		Combo5 = 25,
		Combo6 = 35,
		Combo7 = 55
	}

	public enum Type
	{
		Bug,
		Bone,
		Goblin
	}

	/// <summary>
	/// The constructor gives every dictionary below a key for each member of its enum, so indexing
	/// them never misses.
	/// </summary>
	public Dictionary<Magic, int> MagicCount = new Dictionary<Magic, int>();
	public Dictionary<Magic, int> MagicTotalCount = new Dictionary<Magic, int>();
	public Dictionary<Blitz, int> BlitzCount = new Dictionary<Blitz, int>();
	public Dictionary<Combo, int> ComboCount = new Dictionary<Combo, int>();
	public Dictionary<Type, int> KillerCount = new Dictionary<Type, int>();
	public Dictionary<Type, int> SpawnCount = new Dictionary<Type, int>();
	/// <summary>
	/// While firstBonus is still None, the bonuses have not been picked yet; FinalScore and
	/// GetBonus test it to decide whether to run the selection.
	/// </summary>
	private MagicBonuses firstBonus = MagicBonuses.None;
	private MagicBonuses secondBonus = MagicBonuses.None;
	public enum MagicBonuses
	{
		NoReds,
		AlotReds,
		PartyPooper,
		PartyAnimal,
		Freezer,
		Combo34,
		Combo56,
		Combo7,
		Blitz56,
		Blitz7,
		BoneKiller,
		BugKiller,
		GoblinKiller,
		Defender,
		Misser,
		Summer,
		Fast,
		None,
		Bared,
		Nothing
	}

	public float GemsMultiplier = 1f;

	public enum Icon
	{
		Party,
		Pooper,
		Snow,
		Teleport,
		Combo,
		Blitz,
		Freeze,
		Bones,
		Eagle,
		Exterminator,
		Fast,
		Goblin,
		Shield,
		Summer,
		X
	}

	static ArcadeGrader current;
	static ArcadeGrader last;
	MagicBonuses thirdBonus = MagicBonuses.None;
	/// <summary>
	/// This is read when the grader is built, so Gems compares against the stored arcade score from
	/// the start of the run.
	/// </summary>
	public int oldScore = User.Current.ArcadeScore;

	public ArcadeGrader()
	{
		foreach (Magic item in Enum.GetValues(typeof(Magic)))
		{
			MagicCount.Add(item, 0);
			MagicTotalCount.Add(item, 0);
		}
		foreach (Blitz item2 in Enum.GetValues(typeof(Blitz)))
		{
			BlitzCount.Add(item2, 0);
		}
		// None starts at 1 so the MaxBy in getBonus always has a positive entry to fall back on;
		// if no blitz is reported, None wins and no blitz bonus is added.
		BlitzCount[Blitz.None] = 1;
		foreach (Combo item3 in Enum.GetValues(typeof(Combo)))
		{
			ComboCount.Add(item3, 0);
		}
		// This plays the same role as BlitzCount[Blitz.None], for the combo bonus.
		ComboCount[Combo.None] = 1;
		foreach (Type item4 in Enum.GetValues(typeof(Type)))
		{
			KillerCount.Add(item4, 0);
			SpawnCount.Add(item4, 0);
		}
	}

	public static void ArcadeStart(Stage stage)
	{
		current = new ArcadeGrader();
		current.GemsMultiplier = 1f;
	}

	/// <summary>
	/// Hands the finished grader to last and clears current, so GetCurrent returns null until the
	/// next ArcadeStart; if no run was started, it logs an error and returns null.
	/// </summary>
	public static ArcadeGrader ArcadeEnd(Stage arcade,Stage.EndState state)
	{
		if (current == null)
		{
			Debug.LogError("ArcadeGrader does not exists.");
		}
		last = current;
		current = null;
		return last;
	}

	public static ArcadeGrader GetCurrent()
	{
		return current;
	}

	public int Score()
	{
		return BasicScore;
	}

	public static ArcadeGrader GetLast()
	{
		return last;
	}

	public void ReportMagic(Magic magic)
	{
		BasicScore = BasicScore;
		MagicCount[magic]++;
	}

	public void ReportBlitz(Blitz blitz)
	{
		// The count updates now, but the points arrive 1.5 seconds later, so a FinalScore read
		// inside that window leaves them out.
		Extender.DelayAction(GameManager.Instance, 1.5f, delegate
		{
			BasicScore += (int)blitz;
		});
		BlitzCount[blitz]++;
	}

	public void ReportCombo(Combo combo)
	{
		Extender.DelayAction(GameManager.Instance, 1.5f, delegate
		{
			BasicScore += (int)combo;
		});
		ComboCount[combo]++;
	}

	public void Missed(Enemy enemy)
	{
		MissedCount++;
	}

	/// <summary>
	/// An enemy carrying a GameEffectDropper counts toward the magic total for its effect instead
	/// of Spawns, so the Misser ratio uses only ordinary enemies; every enemy still counts in
	/// SpawnCount by type.
	/// </summary>
	public void Spawned(Enemy enemy)
	{
		GameEffectDropper component = enemy.GetComponent<GameEffectDropper>();
		if (component)
		{
			if (component.Effect is TimeFreeze)
			{
				MagicTotalCount[Magic.Freeze]++;
			}
			else if (component.Effect is TeleportEffect)
			{
				MagicTotalCount[Magic.Teleport]++;
			}
			else if (component.Effect is PartyTime)
			{
				MagicTotalCount[Magic.Party]++;
			}
		}
		else
		{
			Spawns++;
		}
		SpawnCount[GetCreatureType(enemy)]++;
	}

	public static string GetIcon(MagicBonuses bonus)
	{
		// Returns the lower-cased icon name; for example, BugKiller gives "exterminator".
		return BonusIcon[bonus].ToString().ToLower();
	}

	public static string GetDescription(MagicBonuses bonus)
	{
		return Localization.Get(BonusNames[bonus]);
	}

	public static int GetPoints(MagicBonuses bonus)
	{
		return BonusReward[bonus];
	}

	public int Gems()
	{
		int num = 0;
		// Gems are paid only when the final score beats oldScore, and the scaled score is then
		// rounded up to the next hundred: 1234 at multiplier 1 gives ceil(12.34) * 100 = 1300.
		if (FinalScore() > oldScore)
		{
			num = (int)(GemsMultiplier * (float)FinalScore());
			num = (int)(Mathf.Ceil((float)num / 100f) * 100f);
		}
		return num;
	}

	/// <summary>
	/// Adds the reward points of the three picked bonuses to BasicScore. The bonuses are picked
	/// once and cached, so later reports still raise BasicScore but don't change which bonuses were
	/// chosen.
	/// </summary>
	public int FinalScore()
	{
		if (firstBonus == MagicBonuses.None)
		{
			// If selection throws, all three fields stay None, each worth 40 points, and the next
			// call tries again.
			GetBonus(out firstBonus, out secondBonus, out thirdBonus);
		}
		return BasicScore + GetPoints(firstBonus) + GetPoints(secondBonus) + GetPoints(thirdBonus);
	}

	public void GetBonus(out MagicBonuses first, out MagicBonuses second, out MagicBonuses third)
	{
		if (firstBonus != MagicBonuses.None)
		{
			first = firstBonus;
			second = secondBonus;
			third = thirdBonus;
			return;
		}
		// The outputs start as None; if getBonus throws, the exception is logged and they stay
		// None.
		MagicBonuses magicBonuses = (third = MagicBonuses.None);
		first = magicBonuses;
		second = magicBonuses;
		try
		{
			getBonus(out first, out second, out third);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	void getBonus(out MagicBonuses first, out MagicBonuses second, out MagicBonuses third)
	{
		MagicBonuses magicBonuses = (third = MagicBonuses.None);
		first = magicBonuses;
		second = magicBonuses;
		// Candidates are gathered from every rule and padded to at least three, then the three
		// with the highest rewards are taken.
		List<MagicBonuses> list = new List<MagicBonuses>();
		// Each magic type gives at most one bonus: one if any appeared but none was killed,
		// another if at least two were killed; exactly one kill gives neither.
		if (MagicTotalCount[Magic.Teleport] > 0 && MagicCount[Magic.Teleport] == 0)
		{
			list.Add(MagicBonuses.NoReds);
		}
		else if (MagicCount[Magic.Teleport] >= 2)
		{
			list.Add(MagicBonuses.AlotReds);
		}
		if (MagicTotalCount[Magic.Party] > 0 && MagicCount[Magic.Party] == 0)
		{
			list.Add(MagicBonuses.PartyPooper);
		}
		else if (MagicCount[Magic.Party] >= 2)
		{
			list.Add(MagicBonuses.PartyAnimal);
		}
		if (MagicTotalCount[Magic.Freeze] > 0 && MagicCount[Magic.Freeze] == 0)
		{
			list.Add(MagicBonuses.Summer);
		}
		else if (MagicCount[Magic.Freeze] >= 2)
		{
			list.Add(MagicBonuses.Freezer);
		}
		// Defender is given for at most one miss; otherwise Misser is given when misses exceed
		// half the ordinary spawns, so 6 misses of 10 spawns qualifies because 6 > 5.
		if (MissedCount <= 1)
		{
			list.Add(MagicBonuses.Defender);
		}
		else if ((float)MissedCount > (float)Spawns * 0.5f)
		{
			list.Add(MagicBonuses.Misser);
		}
		if (Waves >= 23)
		{
			list.Add(MagicBonuses.Fast);
		}
		// Reported combos map to their own value and zero-count combos map to 0, so the highest
		// combo level reached wins. For example, counts of None 1, Combo3 2 and Combo5 1 give 1, 5
		// and 25, which picks Combo5 and so Combo56. If only None was reached, no case matches.
		switch (ComboCount.MaxBy((KeyValuePair<Combo, int> t1) => (int)((t1.Value > 0) ? t1.Key : ((Combo)0))).Key)
		{
		case Combo.Combo7:
			list.Add(MagicBonuses.Combo7);
			break;
		case Combo.Combo5:
		case Combo.Combo6:
			list.Add(MagicBonuses.Combo56);
			break;
		case Combo.Combo3:
		case Combo.Combo4:
			list.Add(MagicBonuses.Combo34);
			break;
		}
		// Blitzes are picked the same way; only levels 5 to 7 earn a bonus, and lower levels fall
		// through.
		switch (BlitzCount.MaxBy((KeyValuePair<Blitz, int> t1) => (int)((t1.Value > 0) ? t1.Key : ((Blitz)0))).Key)
		{
		case Blitz.Blitz5:
		case Blitz.Blitz6:
			list.Add(MagicBonuses.Blitz56);
			break;
		case Blitz.Blitz7:
			list.Add(MagicBonuses.Blitz7);
			break;
		}
		// A killer bonus needs kills above 90% of that type's spawns. For 5 spawns all 5 kills are
		// needed, because 4 > 4.5 fails. A type with no spawns and no kills never qualifies.
		if ((float)KillerCount[Type.Bug] > (float)SpawnCount[Type.Bug] * 0.9f)
		{
			list.Add(MagicBonuses.BugKiller);
		}
		if ((float)KillerCount[Type.Bone] > (float)SpawnCount[Type.Bone] * 0.9f)
		{
			list.Add(MagicBonuses.BoneKiller);
		}
		if ((float)KillerCount[Type.Goblin] > (float)SpawnCount[Type.Goblin] * 0.9f)
		{
			list.Add(MagicBonuses.GoblinKiller);
		}
		// Padding guarantees at least three entries, so first, second and third are always filled;
		// if nothing was found, the fillers are Bared, Nothing and BugKiller.
		switch (list.Count)
		{
		case 0:
			list.Add(MagicBonuses.Bared);
			list.Add(MagicBonuses.Nothing);
			list.Add(MagicBonuses.BugKiller);
			break;
		case 1:
			list.Add(MagicBonuses.Bared);
			list.Add(MagicBonuses.Nothing);
			break;
		case 2:
			list.Add(MagicBonuses.Bared);
			break;
		}
		// Shuffling first lets bonuses with equal rewards come out in random order after the
		// descending sort by reward points.
		list.Shuffle<MagicBonuses>();
		list.Sort((MagicBonuses b, MagicBonuses b2) => BonusReward[b2].CompareTo(BonusReward[b]));
		// Takes the first three entries; for example, Defender 45, Fast 35, BugKiller 10 and
		// Combo34 5 yield Defender, Fast and BugKiller.
		int num = 0;
		foreach (MagicBonuses item in list)
		{
			switch (num)
			{
			case 0:
				first = item;
				break;
			case 1:
				second = item;
				break;
			case 2:
				third = item;
				break;
			}
			num++;
			if (num == 3)
			{
				break;
			}
		}
		// None is never added to the list, so first is set here and later FinalScore and GetBonus
		// calls reuse these picks.
		firstBonus = first;
		secondBonus = second;
		thirdBonus = third;
	}

	/// <summary>
	/// Adds the enemy's CreatureRate points at once, records a kill of a magic-dropping enemy for
	/// its effect, and counts the kill by creature type.
	/// </summary>
	public void ReportKill(Enemy enemy)
	{
		CreatureRate component = enemy.GetComponent<CreatureRate>();
		if (component)
		{
			BasicScore += component.Rate;
		}
		GameEffectDropper component2 = enemy.GetComponent<GameEffectDropper>();
		if (component2)
		{
			if (component2.Effect is TimeFreeze)
			{
				ReportMagic(Magic.Freeze);
			}
			else if (component2.Effect is TeleportEffect)
			{
				ReportMagic(Magic.Teleport);
			}
			else if (component2.Effect is PartyTime)
			{
				ReportMagic(Magic.Party);
			}
		}
		KillerCount[GetCreatureType(enemy)]++;
	}

	/// <summary>
	/// A CreatureClassifier overrides the creature-class checks, and anything left unmatched counts
	/// as Bug.
	/// </summary>
	public static Type GetCreatureType(Enemy e)
	{
		CreatureClassifier component = e.GetComponent<CreatureClassifier>();
		if (component != null)
		{
			return component.type;
		}
		if (e.creature is KSkeleton || e.creature is KMummy)
		{
			return Type.Bone;
		}
		if (e.creature is KSpider)
		{
			return Type.Bug;
		}
		if (e.creature is Goblin)
		{
			return Type.Goblin;
		}
		return Type.Bug;
	}

	/// <summary>
	/// Each table has an entry for all twenty MagicBonuses members, including None, so a lookup by
	/// any bonus succeeds.
	/// </summary>
	static ArcadeGrader()
	{
		Dictionary<MagicBonuses, string> dictionary = new Dictionary<MagicBonuses, string>();
		dictionary.Add(MagicBonuses.NoReds, "ArcadeBonus_Bonus1");
		dictionary.Add(MagicBonuses.AlotReds, "ArcadeBonus_Bonus2");
		dictionary.Add(MagicBonuses.PartyPooper, "ArcadeBonus_Bonus3");
		dictionary.Add(MagicBonuses.PartyAnimal, "ArcadeBonus_Bonus4");
		dictionary.Add(MagicBonuses.Freezer, "ArcadeBonus_Bonus5");
		dictionary.Add(MagicBonuses.None, "ArcadeBonus_Bonus6");
		dictionary.Add(MagicBonuses.Combo34, "ArcadeBonus_Bonus7");
		dictionary.Add(MagicBonuses.Combo56, "ArcadeBonus_Bonus8");
		dictionary.Add(MagicBonuses.Combo7, "ArcadeBonus_Bonus9");
		dictionary.Add(MagicBonuses.Blitz56, "ArcadeBonus_Bonus10");
		dictionary.Add(MagicBonuses.Blitz7, "ArcadeBonus_Bonus11");
		dictionary.Add(MagicBonuses.BoneKiller, "ArcadeBonus_Bonus12");
		dictionary.Add(MagicBonuses.BugKiller, "ArcadeBonus_Bonus13");
		dictionary.Add(MagicBonuses.GoblinKiller, "ArcadeBonus_Bonus14");
		dictionary.Add(MagicBonuses.Defender, "ArcadeBonus_Bonus15");
		dictionary.Add(MagicBonuses.Misser, "ArcadeBonus_Bonus16");
		dictionary.Add(MagicBonuses.Bared, "ArcadeBonus_Bonus17");
		dictionary.Add(MagicBonuses.Nothing, "ArcadeBonus_Bonus18");
		dictionary.Add(MagicBonuses.Summer, "ArcadeBonus_Bonus19");
		dictionary.Add(MagicBonuses.Fast, "ArcadeBonus_Bonus20");
		BonusNames = dictionary;
		Dictionary<MagicBonuses, Icon> dictionary2 = new Dictionary<MagicBonuses, Icon>();
		dictionary2.Add(MagicBonuses.NoReds, Icon.Eagle);
		dictionary2.Add(MagicBonuses.AlotReds, Icon.X);
		dictionary2.Add(MagicBonuses.PartyPooper, Icon.Pooper);
		dictionary2.Add(MagicBonuses.PartyAnimal, Icon.Party);
		dictionary2.Add(MagicBonuses.Freezer, Icon.Freeze);
		dictionary2.Add(MagicBonuses.None, Icon.Party);
		dictionary2.Add(MagicBonuses.Combo34, Icon.Combo);
		dictionary2.Add(MagicBonuses.Combo56, Icon.Combo);
		dictionary2.Add(MagicBonuses.Combo7, Icon.Combo);
		dictionary2.Add(MagicBonuses.Blitz56, Icon.Blitz);
		dictionary2.Add(MagicBonuses.Blitz7, Icon.Blitz);
		dictionary2.Add(MagicBonuses.BoneKiller, Icon.Bones);
		dictionary2.Add(MagicBonuses.BugKiller, Icon.Exterminator);
		dictionary2.Add(MagicBonuses.GoblinKiller, Icon.Goblin);
		dictionary2.Add(MagicBonuses.Defender, Icon.Shield);
		dictionary2.Add(MagicBonuses.Misser, Icon.Teleport);
		dictionary2.Add(MagicBonuses.Bared, Icon.Pooper);
		dictionary2.Add(MagicBonuses.Nothing, Icon.Snow);
		dictionary2.Add(MagicBonuses.Summer, Icon.Summer);
		dictionary2.Add(MagicBonuses.Fast, Icon.Fast);
		BonusIcon = dictionary2;
		Dictionary<MagicBonuses, int> dictionary3 = new Dictionary<MagicBonuses, int>();
		dictionary3.Add(MagicBonuses.NoReds, 15);
		dictionary3.Add(MagicBonuses.AlotReds, 10);
		dictionary3.Add(MagicBonuses.PartyPooper, 20);
		dictionary3.Add(MagicBonuses.PartyAnimal, 20);
		dictionary3.Add(MagicBonuses.Freezer, 10);
		dictionary3.Add(MagicBonuses.Combo34, 5);
		dictionary3.Add(MagicBonuses.Combo56, 25);
		dictionary3.Add(MagicBonuses.Combo7, 35);
		dictionary3.Add(MagicBonuses.Blitz56, 40);
		dictionary3.Add(MagicBonuses.Blitz7, 50);
		dictionary3.Add(MagicBonuses.BoneKiller, 15);
		dictionary3.Add(MagicBonuses.BugKiller, 10);
		dictionary3.Add(MagicBonuses.GoblinKiller, 25);
		dictionary3.Add(MagicBonuses.Defender, 45);
		dictionary3.Add(MagicBonuses.Misser, 5);
		dictionary3.Add(MagicBonuses.Summer, 15);
		dictionary3.Add(MagicBonuses.Fast, 35);
		dictionary3.Add(MagicBonuses.Bared, 25);
		dictionary3.Add(MagicBonuses.Nothing, 35);
		dictionary3.Add(MagicBonuses.None, 40);
		BonusReward = dictionary3;
	}
}

/// <summary>
/// Reports this creature's death to the current arcade grader, but only while the game is in arcade
/// mode.
/// </summary>
public class DeathReporter : MonoBehaviour
{
	public void Awake()
	{
		GetComponent<Creature>().dest.DeathEvent += delegate(Weapon w, Collision c)
		{
			if (GameManager.Instance.IsArcade)
			{
				ArcadeGrader.GetCurrent().ReportKill(GetComponent<Enemy>());
			}
		};
	}

	/// <summary>
	/// Destroy(this) removes only this component and leaves its GameObject alive.
	/// </summary>
	public void OnPoolDestroy()
	{
		Destroy(this);
	}
}
