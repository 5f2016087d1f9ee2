using System.Linq;
using UnityEngine;
using Xunit;

public class UnfinishedScreensTests : EngineTest
{
	[Fact]
	public void J41_UnfinishedScreensRunAsTheyStand()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		int gems = User.Current.Gems;

		// The free-gem button on the top bar: its timer is hidden and a press gives nothing yet.
		FreeGemGUI freeGem = Object.FindObjectsOfType<FreeGemGUI>().Single();
		Assert.True(freeGem.gameObject.activeInHierarchy);
		Assert.False(freeGem.hideTimeTween.gameObject.activeSelf);
		freeGem.TakeGem();

		// The leader boards: the five fixed names scroll by, getting random scores, then four rows stop in the middle.
		var boards = (LeaderBoardsGUI)GUIManager.Instance.OpenWindow("LeaderBoardsGUI", null);
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { "Alex Stone", "Nora Vale", "Ben Carver", "Lola Pinto", "Max Ridley" }, boards.objs.Select(o => o.PlayerName.text.Split('\n')[0]));
		EngineHost.RunSeconds(2.5f);
		Assert.Equal(9, boards.grid.transform.childCount);
		Assert.Contains(boards.objs, o => int.TryParse(o.PlayerNum.text, out int rank) && rank < 1000);
		Assert.True(boards.scrollView.transform.localPosition.y > 400f);

		// The coin store's buttons and the expansion window (opened by its link) do nothing yet.
		var store = (CoinStoreGUI)GUIManager.Instance.OpenWindow("CoinStoreGUI", null);
		store.BuyGrenades();
		store.BuyTime();
		store.BuyLife();
		GUIManager.Instance.ShowExpansionBuy();
		EngineHost.RunFrames(2);
		Assert.True(Object.FindObjectsOfType<ExpansionBuyGUI>().Single().gameObject.activeInHierarchy);
		Assert.Equal(gems, User.Current.Gems);
	}
}
