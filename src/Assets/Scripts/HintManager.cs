/*
 * Chooses which hint prefab to show before a stage and loads it from Resources, either at once or
 * spread over frames. GetHintsPath gives a folder for the selected game, and getHintPath appends a
 * hint name taken from the inspector lists, based on the special stage codes and on whether the
 * player already played the chapter. The static lastHint is shared by all stages so the same
 * random hint is not drawn twice in a row. The static instance, set in Awake, must exist before
 * GetHint or GetHintAsync runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintManager : MonoBehaviour
{
	[Serializable]
	public class StageHint
	{
		public bool dontIncludeOthers;

		public bool playFirstOnce;

		public string[] hints;
	}

	[Serializable]
	public class RankHint
	{
		public string hint;

		public int rank;
	}

	public static HintManager instance;

	public string[]      MultiplayerHints;
	public List<StageHint> StagesHints;
	public List<RankHint>  RanksHints;

	public static int lastHint = -1;

	public void Awake()
	{
		HintManager.instance = this;
	}

	private string getHintPath(int stageNumber, int chapterNumber)
	{
		string hintsPath = GetHintsPath();

		// Negative stage numbers are special modes: -2, -3 and -6 share the fixed Survival hint,
		// -5 draws one multiplayer hint at random, and -4 continues as stage 1, chapter 1.
		if (stageNumber == -2 || stageNumber == -3 || stageNumber == -6)
		{
			return hintsPath + "Survival";
		}
		else if (stageNumber == -5)
		{
			return hintsPath + HintManager.instance.MultiplayerHints[UnityEngine.Random.Range(0, HintManager.instance.MultiplayerHints.Length)];
		}
		else if(stageNumber == -4)
		{
			stageNumber = 1;
			chapterNumber = 1;
		}
		
		// The stage number indexes StagesHints directly, so the list needs an entry at every stage
		// number passed in.
		int index = stageNumber;

		if (!User.Current.DidPlayChapter( GameManager.Instance.selectedGame, stageNumber, chapterNumber) &&    // First 
			StagesHints[index].hints.Length > 0)                                                                     // one
			{
				hintsPath += StagesHints[index].hints[0];
			}
			else
			{
				int activeHints = RanksHints.Count + StagesHints[index].hints.Length; 

				if (StagesHints[index].dontIncludeOthers)
				{
					activeHints = StagesHints[index].hints.Length;
				}
				
				int rand = -1;

				int offset = 0;

				// Once the chapter was played, playFirstOnce drops index 0, the first-time hint,
				// from the draw.
				if(StagesHints[index].playFirstOnce && User.Current.DidPlayChapter(GameManager.Instance.selectedGame, stageNumber, chapterNumber))
				{
					offset = 1;
				}

				// Up to 20 draws try to avoid lastHint; with a single active hint the first draw
				// is kept, and after 20 repeats the last draw is accepted anyway.
				for (int i = 0; i < 20; i++)
				{
					rand = UnityEngine.Random.Range(offset, activeHints);

					if(activeHints == 1)break;

					if (rand != lastHint)
					{
						break;
					}
				}

				lastHint = rand;

				
				// Indices past the stage's own hints map into RanksHints: with 3 stage hints and 4
				// rank hints, activeHints is 7 and rand 5 selects RanksHints[2].
				if (rand >= StagesHints[index].hints.Length)
				{

					hintsPath += RanksHints[rand - StagesHints[index].hints.Length].hint;
				}
				else
				{
					hintsPath += StagesHints[index].hints[rand];

				}
			}

		return hintsPath;
	}

	public static string GetHintsPath()
	{
		if(GameManager.Instance.selectedGame == GameID.Robots)
		{
			return "RobotsHints/";
		}

		return "FantasyHints/";
	}

	public static HintGUI GetHint(int stageNumber, int chapterNumber)
	{
		GameObject go = Resources.Load( instance.getHintPath( stageNumber, chapterNumber )) as GameObject;
		return go.GetComponent<HintGUI>();
    }

    /// <summary>
    /// Must run as a coroutine; hintHolder.value is set only after the load finishes, so callers
    /// read it once this enumerator ends.
    /// </summary>
    public static IEnumerator GetHintAsync(int stageNumber, int chapterNumber, ValueHolder<HintGUI> hintHolder)
    {
        ResourceRequest asyncLoad = Resources.LoadAsync<HintGUI>(instance.getHintPath(stageNumber, chapterNumber));
        while (!asyncLoad.isDone)
        {
            yield return 0;
        }
        hintHolder.value = ((HintGUI)asyncLoad.asset);
    }
}
