/*
 * Maps an arcade score to a rank using three parallel arrays loaded lazily from a Resources asset.
 * On first access, a table is built from each rank sprite name to the score needed for the next
 * rank. The static methods look up the highest threshold a score reaches.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcadeRanks : ScriptableObject {
    public enum ArcadeRank {
        Rookie,
        Novice,
        Skilled,
        Expert,
        Master,
        God
    }

    public string[] RankSpriteNames;
    public int[] RankScores;
    public ArcadeRank[] RankRanks;

    private static ArcadeRanks instance;

    private static ArcadeRanks Instance {
        get {
            if (instance != null) return instance;

            instance = Resources.Load("ArcadeRanks", typeof(ArcadeRanks)) as ArcadeRanks;
            if (instance == null) {
                Debug.LogError("Couldn't load ranks.");
                return instance;
            }

            // RankScores must be at least as long as RankSpriteNames, and duplicate sprite names
            // make Dictionary.Add throw. The last rank maps to -1 because no rank follows it.
            for (var i = 0; i < instance.RankSpriteNames.Length; i++) {
                if (instance.RankSpriteNames.Length - 1 == i) {
                    instance.nextScore.Add(instance.RankSpriteNames[i], -1);
                    continue;
                }
                instance.nextScore.Add(instance.RankSpriteNames[i], instance.RankScores[i+1]);
            }
            return instance;
        }
    }
    public static string LastRank {
        get { return Instance.RankSpriteNames[Instance.RankSpriteNames.Length - 1]; }
    }

    Dictionary<string , int> nextScore = new Dictionary<string , int>();
    /// <summary>
    /// Keeps the last index whose threshold the score reaches, stopping at the first one it misses;
    /// this assumes ascending RankScores. Example: thresholds [0,100,300] with score 150 give index
    /// 1. A score below every threshold falls back to index 0.
    /// </summary>
    string getRankSprite(int score) {
        var ret = 0;
        for (var i = 0; i < RankScores.Length; i++) {
            if (score >= RankScores[i]) {
                ret = i;
                continue;
            }
            break;
        }
        return RankSpriteNames[ret];
    }
    ArcadeRank getRank(int score) {
        var ret = 0;
        for (var i = 0; i < RankScores.Length; i++) {
            if (score >= RankScores[i]) {
                ret = i;
                continue;
            }
            break;
        }
        return RankRanks[ret];
    }

    public static string GetRankSprite(int score , out int nextScore) {
        var ret = Instance.getRankSprite(score);
        nextScore = Instance.nextScore[ret];
        return ret;
    }

    public static ArcadeRank GetRank(int score) {
        return Instance.getRank(score);
    }

    public static bool IsNewRank(int oldScore , int newScore , out string rankSprite , out int nextRankScore) {
        string oldRank = GetRankSprite(oldScore , out nextRankScore);
        // Both calls write nextRankScore, and the second wins, so it holds the threshold after the
        // new rank.
        rankSprite = GetRankSprite(newScore , out nextRankScore);
        return oldRank != rankSprite;
    }
}
