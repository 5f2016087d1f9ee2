using System;
using UnityEngine;

// Window shown after the first win of a stage's last chapter: the gems won plus the stage's reward
// (StageRewards). Collect (its button) adds them to the user, closes and calls onCollect.
public class RewardGUI : WindowGUI
{
    public UILabel GemsLabel;
    public Action onCollect;

    int gems;

    public void LoadReward(int stage, int chapter, int gems)
    {
        StageReward reward = StageRewards.GetReward(stage, chapter);
        this.gems = gems + (reward != null ? reward.GemsReward : 0);
        if (GemsLabel)
        {
            GemsLabel.text = this.gems.ToString();
        }
    }

    public void Collect()
    {
        User.Current.Gems += gems;
        gems = 0;
        Close();
        if (onCollect != null)
        {
            onCollect();
        }
    }
}
