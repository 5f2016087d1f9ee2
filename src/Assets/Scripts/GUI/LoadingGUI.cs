/*
 * Runs a loading screen that waits for a hint to be fetched before opening, then reports the
 * loader delegate's progress every frame. Open hides the window, starts HintManager.GetHintAsync,
 * and when that finishes instantiates the hint and calls base.Open. Update acts only while loader
 * is set and the window is InPlace. When progress reaches 1 it clears loader and disables the
 * child renderers, pausing their particles but skipping those with ParticleUI. One second later it
 * destroys the hint, unloads unused assets and closes.
 */
using UnityEngine;
public class LoadingGUI : InOutWindowGUI
{
    GameObject hint;
    public UISprite FillerSprite;
    public UIPanel FillerPanel;
    /// <summary>
    /// Clip offset at zero progress; the offset rises linearly to 0 at full progress.
    /// </summary>
    public float FillerPanelMin = -927f;
    public UIWidget Logo;
    /// <summary>
    /// The loader gets the instantiated hint component and returns progress, where 1 or more means
    /// loading is complete.
    /// </summary>
    public delegate float StageLoaderFunc(HintGUI hint);
    public StageLoaderFunc loader;
    public Transform hintWindow;
    public UILabel hintlabel;

    private HintGUI hintComponent;

    public UILabel[] loadingText;
    public UILabel stageName;
    public UILabel chapterNumber;
    public UISprite badge;

    public int stage;
    public int chapter;
    public override void Close()
    {
        // The window is destroyed at once instead of animating out.
        ImmidiateCloseDestroy();
    }

    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        ActiveButHide();
        FillerPanel.alpha = 0f;

        ValueHolder<HintGUI> hintHolder = new ValueHolder<HintGUI>();
        this.CoroutineAction(HintManager.GetHintAsync(stage, chapter, hintHolder), ()=>
            {
                SetHint(hintHolder.value);

                base.Open(origin, returnToOrigin);
            });

    }

    public void SetHint(HintGUI hintPrefab)
    {
        hint = GameObject.Instantiate(hintPrefab.gameObject) as GameObject;
        hintComponent = hint.GetComponent<HintGUI>();

        hint.transform.parent = hintWindow;
        hint.transform.localPosition = hintPrefab.transform.localPosition;
        hint.transform.localScale = hintPrefab.transform.localScale;

        // The badge, stage name and chapter number show only when StageChapterNumber returns a
        // positive value.
        int chapterNumb = StagesData.StageChapterNumber(GameManager.Instance.StageNumber, GameManager.Instance.ChapterNumber);
        if (chapterNumb > 0)
        {
            chapterNumber.text = chapterNumb.ToString();
            badge.enabled = true;
            stageName.enabled = true;
            chapterNumber.enabled = true;
        }
        else
        {
            badge.enabled = false;
            stageName.enabled = false;
            chapterNumber.enabled = false;
        }

        FillerSprite.fillAmount = 0;
    }

    public void Update()
    {
        if (loader != null && InPlace)
        {
            FillerPanel.alpha = 1f;

            FillerSprite.fillAmount = loader(hintComponent);
            // With FillerPanelMin -927 and progress 0.25, the offset is -927 × 0.75 = -695.25, and
            // at progress 1 it is 0.
            FillerPanel.clipOffset = new Vector2(FillerPanelMin * (1f - FillerSprite.fillAmount), 0f);

            if (FillerSprite.fillAmount >= 1f && loader != null)
            {
                // Clearing loader first keeps later frames out of this block, so the delayed close
                // is scheduled only once.
                loader = null;

                Renderer[] all = GetComponentsInChildren<Renderer>();
                foreach (Renderer r in all)
                {
                    if (r.GetComponent<ParticleUI>())
                    {
                        continue;
                    }

                    if (r is ParticleRenderer)
                    {
                        r.GetComponent<ParticleEmitter>().enabled = false;
                    }
                    else if (r is ParticleSystemRenderer)
                    {
                        r.GetComponent<ParticleSystem>().Pause(true);
                    }

                    r.enabled = false;
                }

                this.DelayAction(1.0f, () =>
                {
                    // The reference is dropped before the hint object is destroyed immediately, so
                    // nothing keeps pointing at the destroyed component.
                    hintComponent = null;
                    DestroyImmediate(hint);
                    Resources.UnloadUnusedAssets();
                    Close();
                });
            }
        }

    }
}
