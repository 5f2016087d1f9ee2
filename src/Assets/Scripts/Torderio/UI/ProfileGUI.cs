/*
 * Profile window with labels for player stats, two rank displays and a rewards scroll view. It
 * shows the nickname in bold markup and scrolls the rewards in fixed steps.
 */
using X;
using XList;
using UnityEngine;

public class ProfileGUI : InOutWindowGUI
{
	public UILabel Name;
	public UILabel Gems;
	public UILabel Accuracy;
	public UILabel WinRatio;
	public UILabel BestTime;

	public UISprite ExpBar;

	public RankGUI CurrentRank;
	public RankGUI NextRank;

	public UITexture PlayerPicture;

	public UITexture RewardPrefab;
	public Transform GridParent;

	public UIScrollView rewardsScroll;

	public UITexture CountryTexture;

	public void Awake()
	{
		base.Awake ();
	}

	public void OnDestroy()
	{
		// Removes OnInternetChange from the offline listener so it is not called on a destroyed
		// window.
		OfflineListener.RemoveListener (OnInternetChange);
	}

	public void OnInternetChange(bool online)
	{
		online = true;

		if (online) {
			Name.text = "[b]" + User.Current.Nickname + "[/b]";
			PlayerPicture.color = Color.white;
		} else {
			Name.text = "[b]" + User.Current.Nickname + "[/b]" + " [999795](Offline)";
			PlayerPicture.color = Color.Lerp(Color.white, Color.black, 0.8f);
		}
	}

	public void ScrollLeft() {
		// Left uses -2.5 and right +2.5, so one press in each direction cancels out.
		rewardsScroll.Scroll (-2.5f);
	}

	public void ScrollRight(){
		rewardsScroll.Scroll (2.5f);
	}
}
