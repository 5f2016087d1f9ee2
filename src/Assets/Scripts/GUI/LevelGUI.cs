/*
 * Shows the current stage's number image when opened, starts a one-second fade to transparent on
 * both widgets after one second, and closes after two seconds. Close removes the TweenAlpha
 * components the fade added.
 */
using UnityEngine;

public class LevelGUI : WindowGUI
{
    public Texture[] LevelTextures;

    public UITexture LevelNumberSprite;
    public UIWidget LevelSprite;

    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);
        LevelNumberSprite.alpha = 1;
        LevelSprite.alpha = 1;

        // StageNumber indexes LevelTextures directly, so it must be within the array's range.
        LevelNumberSprite.mainTexture = LevelTextures[GameManager.Instance.StageNumber];
        LevelNumberSprite.MakePixelPerfect();

        this.DelayAction(1, () =>
            {
                TweenAlpha.Begin(LevelNumberSprite.gameObject, 1, 0);
                TweenAlpha.Begin(LevelSprite.gameObject, 1, 0);
            });

        this.DelayAction(2, () =>
        {
            Close();
        });
    }

    public override void Close()
    {
        base.Close();
        Destroy(LevelNumberSprite.GetComponent<TweenAlpha>());
        Destroy(LevelSprite.GetComponent<TweenAlpha>());
    }
}
