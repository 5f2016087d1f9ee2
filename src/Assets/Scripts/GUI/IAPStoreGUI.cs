/*
 * A store window that offers the full game and currency packs through TorderioStore and reports
 * results in OnIAP. While it is open it plays a thumbnail carousel. LoadNextStage loads the next
 * stage's thumbnail into secondTexture and centers the scroll view on it; the centering callback
 * OnCenter swaps the two texture slots, resets the scroll offset and starts the next load. Opening
 * from gameplay with no back window hides the crosshair, and Close brings it back and fires the
 * one-shot OnClose.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using Tellatra;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPStoreGUI : InOutWindowGUI
{
    Vector3 secondTexturePosition;
    public int nextStageThumbnail = 1;
    [UsedImplicitly]
    public UIScrollView ScrollView;
    [UsedImplicitly]
    public UITexture firstTexture;
    [UsedImplicitly]
	public UITexture secondTexture;

    public Action OnClose;
    public Action OnBuy;
    /// <summary>
    /// When set, Back hands this window to this handler instead of showing the stages or closing.
    /// </summary>
    public Action<WindowGUI> nextWindow { get; set; }

    public UIWidget leftSplit,rightSplit;
    public Transform parent;

	public UILabel priceLabel;

    public void Awake()
    {
        GAW.NewEventArea("Monetization:Store Open");
        base.Awake();
    }

    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);
        // The crosshair is hidden only when the store was opened without a back window outside the
        // menu; Close checks the same condition to show it again.
        if (this.backWindow == null && !GameManager.IsInMenu())
        {
            GUIManager.Instance.HideCrosshair(false);
        }
    }

    public new void Back()
    {
        if (nextWindow != null)
        {
            nextWindow(this);
        }
	    else if (this.backWindow == null)
	    {
	        GUIManager.Instance.ShowStages();
        }
	    else
	    {
	        this.Close();
	    }
    }

    public void GotBoardID()
    {
        GUIManager.Instance.ShowGameMode(GUIManager.Instance.ShowStages, true, false, true);
    }

    public override void Close()
    {
        base.Close();
        if (this.backWindow == null && !GameManager.IsInMenu())
        {
            GUIManager.Instance.ShowCrosshair(false);
        }
        if (this.OnClose != null)
        {
            this.OnClose();
            // OnClose is cleared after one call, so a handler set for one visit does not run again
            // on a later close.
            this.OnClose = null;
        }
    }

    public override void OnActive()
    {
        base.OnActive();
        if (this.ScrollView)
        {
            // The slot position is read before any swap. OnCenter later puts whichever texture is
            // then second back at this spot.
            this.secondTexturePosition = this.secondTexture.transform.localPosition;
            StartCoroutine(this.LoadNextStage(1f));
        }
        if (priceLabel)
        {
            priceLabel.text = TorderioStore.instance.GetPrice("full_game_device");
        }
    }

    public IEnumerator LoadNextStage(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        // The index wraps by the stage count and stages are looked up 1-based. For example, with 5
        // stages an index of 5 becomes 0 and loads Stage(1), and the starting index of 1 loads
        // Stage(2).
        nextStageThumbnail = nextStageThumbnail % StagesData.All().Length;
        StageData stage = StagesData.Stage(nextStageThumbnail + 1);
        ResourceRequest asyncTexture = Resources.LoadAsync<Texture2D>("GUI/" + stage.ThumbnailResource);
        // The async load is polled once per frame until done, so the texture is only assigned once
        // it exists.
        while (!asyncTexture.isDone)
        {
            yield return 0;
        }
		this.secondTexture.mainTexture = asyncTexture.asset as Texture2D;
        // Removing before adding keeps exactly one OnCenter subscription, no matter how many loops
        // have run.
        this.ScrollView.centerOnChild.onFinished -= OnCenter;
        this.ScrollView.centerOnChild.onFinished += OnCenter;
	    this.ScrollView.centerOnChild.CenterOn(this.secondTexture.transform);
        yield return new WaitForSeconds(0.3f);
        // 0.3 seconds after centering starts, the left split moves under the incoming texture at
        // the right split's local position. The two references are then swapped, so the splits
        // alternate roles on each cycle.
        leftSplit.transform.parent = this.secondTexture.transform;
        leftSplit.transform.localPosition = rightSplit.transform.localPosition;
        var tmp = leftSplit;
        leftSplit = rightSplit;
        rightSplit = tmp;
    }

    public void Restore()
    {
        // Passing restore as true marks these results as restores in OnIAP.
        TorderioStore.instance.RestorePurchases((prod, succeed) => OnIAP(prod.definition.id, succeed, true));
    }

    /// <summary>
    /// Runs when centering ends. Zeroing momentum, scroll x and the clip offset, then swapping the
    /// slots so the visible texture becomes first at the origin, leaves the screen looking the
    /// same. The old texture moves to the second slot, ready for the next load.
    /// </summary>
    public void OnCenter()
    {
        ScrollView.currentMomentum = Vector2.zero;
        var pos = ScrollView.transform.localPosition;
        pos.x = 0;
        ScrollView.transform.localPosition = pos;
		
        ScrollView.panel.clipOffset = Vector3.zero;
        var texTmp = this.firstTexture;
		this.firstTexture = this.secondTexture;
        this.secondTexture = texTmp;
        leftSplit.transform.parent = firstTexture.transform;
		
        this.firstTexture.transform.localPosition = Vector3.zero;
		
		this.secondTexture.transform.localPosition = secondTexturePosition;

	    this.nextStageThumbnail++;
        // Each centering schedules the next load, so the carousel keeps cycling while the window
        // lives.
        StartCoroutine(LoadNextStage(1f));
    }

    // ReSharper disable once UnusedMember.Global
    public void ScrollLeft()
    {
        this.ScrollView.Scroll(-2.5f);
    }

    // ReSharper disable once UnusedMember.Global
    public void ScrollRight()
    {
        this.ScrollView.Scroll(2.5f);
    }

    // ReSharper disable once UnusedMember.Global
    public void BuyGame()
    {
		TorderioStore.instance.BuyProductID("full_game_device", (prod, succeed) => OnIAP(prod.definition.id, succeed));
    }

    // ReSharper disable once UnusedMember.Global
    public void BuyPack1()
    {
		TorderioStore.instance.BuyProductID("pack_currency1", (prod, succeed) => OnIAP(prod.definition.id, succeed));
	}

    // ReSharper disable once UnusedMember.Global
    public void BuyPack2()
    {
	}

    // ReSharper disable once UnusedMember.Global
    public void BuyPack3()
    {
	}
	
    // ReSharper disable once UnusedMember.Global
    public void BuyPack4()
    {
	}
	
    // ReSharper disable once UnusedMember.Global
    public void BuyPack5()
    {
	}

    // ReSharper disable once UnusedParameter.Global
    public void OnIAP(string itemID, bool succeed, bool restore = false)
    {
        // OnBuy fires for every result, including failures and restores, before success is
        // checked.
        if (this.OnBuy != null)
        {
            this.OnBuy();
        }
        DebugEx.Log("OnIAP", itemID, succeed);
	    if (succeed)
	    {
	        if (itemID == "pack_currency1")
	        {
	            // The currency pack shows a gem popup, with 2000 filled into the completion
	            // message.
	            GUIManager.Instance.ShowGem(null, Localization.Get("IAPCoins_Title"), Localization.Get("IAPCoins_Completed", "2000"));
	        }
            // ReSharper disable once RedundantIfElseBlock
            else
            if (itemID == "full_game_device")
	        {
		        User.ActiveUser();
		        // Choosing the message box button runs Back, which follows nextWindow, the stages
		        // or Close in that order.
		        MessageBox.Open(Localization.Get("ActivationComplete_Title"),
		            Localization.Get("ActivationComplete_Message"), b => this.Back());
                MessageBox.ShowParticle();
            }
	    }
    }
}
