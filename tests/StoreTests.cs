using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : EngineTest
{
	const string FullGame = "full_game_device";

	[Fact]
	public void J10_FullGameIsUnpaidUntilTheBillingServiceTakesThePayment()
	{
		IAPStoreGUI store = OpenStore();
		int answers = 0;
		store.OnBuy = () => answers++;

		store.BuyGame();
		EngineHost.RunFrames(2);
		Assert.Equal(1, answers);
		Assert.False(User.Current.IAPFull());
		Assert.False(MessageShown());

		UnityPurchasing.MarkBoughtForTest(FullGame);
		store.BuyGame();
		EngineHost.RunFrames(2);
		Assert.Equal(2, answers);
		Assert.True(User.Current.IAPFull());
		Assert.True(User.Current.HaveFullGame());
		Assert.True(MessageShown());
		Assert.Equal(Localization.Get("ActivationComplete_Title"), Object.FindObjectsOfType<MessageBox>()[0].Title.text);
	}

	[Fact]
	public void GemPackAddsItsGemsOnlyWhenPaid()
	{
		TorderioStore store = TorderioStore.instance;
		EngineHost.RunFrames(1);
		int gems = User.Current.Gems;
		bool? paid = null;

		store.BuyProductID("pack_currency1", (product, ok) => paid = ok);
		EngineHost.RunFrames(1);
		Assert.False(paid);
		Assert.Equal(gems, User.Current.Gems);

		UnityPurchasing.MarkBoughtForTest("pack_currency1");
		store.BuyProductID("pack_currency1", (product, ok) => paid = ok);
		EngineHost.RunFrames(1);
		Assert.True(paid);
		Assert.Equal(gems + 2000, User.Current.Gems);
		Assert.False(User.Current.IAPFull());
	}

	[Fact]
	public void RestoreGrantsOnlyWhatWasPaidFor()
	{
		IAPStoreGUI store = OpenStore();
		store.Restore();
		EngineHost.RunFrames(2);
		Assert.False(User.Current.IAPFull());
		Assert.False(MessageShown());

		UnityPurchasing.MarkBoughtForTest(FullGame);
		store.Restore();
		EngineHost.RunFrames(2);
		Assert.True(User.Current.IAPFull());
		Assert.True(MessageShown());
	}

	// The menu with the store window opened by the game.
	static IAPStoreGUI OpenStore()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(1f);
		GUIManager.Instance.OpenStore();
		EngineHost.RunSeconds(1f);
		IAPStoreGUI store = Object.FindObjectsOfType<IAPStoreGUI>()[0];
		Assert.True(store.gameObject.activeInHierarchy);
		return store;
	}

	static bool MessageShown()
	{
		MessageBox[] boxes = Object.FindObjectsOfType<MessageBox>();
		return boxes.Length > 0 && boxes[0].gameObject.activeInHierarchy;
	}
}
