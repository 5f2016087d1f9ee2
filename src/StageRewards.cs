/*
 * Looks up the reward for a stage in an asset loaded once from Resources, through a map built from
 * RewardList when the asset wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageRewards : ScriptableObject {

    private static StageRewards instance;

    public List<StageReward> RewardList = new List<StageReward>();

    /// <summary>
    /// Not serialized, so the map is always rebuilt from RewardList rather than stored in the
    /// asset.
    /// </summary>
    [System.NonSerialized]
    Dictionary<int, StageReward> rewardsMap = new Dictionary<int, StageReward>();

    private static StageRewards Instance { get {
            if (instance != null)
                return instance;
            instance = Resources.Load("StageRewards", typeof(StageRewards)) as StageRewards;
            if (instance == null)
                Debug.LogError("Couldn't load ranks.");
            return instance;
        } }

    public void Awake()
    {
        rewardsMap.Clear();
        foreach (var pair in RewardList)
        {
            // Add throws on a repeated Stage value.
            rewardsMap.Add(pair.Stage, pair);
        }
    }

    public static StageReward GetReward(int stage, int chapter)
    {
        return Instance.getReward(stage, chapter);
    }

    /// <summary>
    /// Looks up by stage alone; a stage without an entry gives null.
    /// </summary>
    StageReward getReward(int stage, int chapter)
    {
        if (rewardsMap.ContainsKey(stage))
        {
            return rewardsMap[stage];
        }

        return null;
    }
}
