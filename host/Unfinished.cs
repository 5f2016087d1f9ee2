// The screens the game left unfinished, in the prefabs that hold them. The free-gem button and its hint sit on the top
// bar of the background window (FreeGemGUI.TakeGem asks whether that bar is showing). The leader boards and the coin
// store have no GUIManager link, so no menu opens them: their prefabs are kept under GUI/Tablet/<class name>. The
// expansion window is the "ExapnsionGUI" link (host/Windows.cs).
using UnityEngine;

public static class Unfinished
{
	public static void Register()
	{
		FreeGemGUI freeGem = Prefabs.Add<FreeGemGUI>("FreeGem", Windows.Get<TopGUI>("BackgorundGUI").gameObject);
		Prefabs.Fill(freeGem, 0);
		Prefabs.Add<UIPanel>("FreeGemHint", freeGem.gameObject).gameObject.AddComponent<FreeGemHint>();

		// The rows are prefabs of their own; the list scrolls up at its inspector speed, in a clipped panel.
		LeaderBoardsGUI boards = Prefabs.Asset<LeaderBoardsGUI>("LeaderBoardsGUI");
		boards.scrollItemPrefab = Prefabs.Build<LeaderBoardItemGUI>("LeaderBoardItem");
		boards.scrollItemPrefabSmall = Prefabs.Build<LeaderBoardItemGUI>("LeaderBoardItemSmall");
		boards.scrollItemPrefabBlur = Prefabs.Build<LeaderBoardItemGUI>("LeaderBoardItemBlur");
		boards.ScrollSpeed = 400f;
		boards.gameObject.AddComponent<AudioSource>();
		Prefabs.Fill(boards, 0);
		boards.scrollView.movement = UIScrollView.Movement.Vertical;
		boards.scrollView.gameObject.AddComponent<UIPanel>();
		boards.scrollView.gameObject.AddComponent<UICenterOnChild>();
		boards.grid.transform.SetParent(boards.scrollView.transform, false);
		EngineHost.RegisterResource("GUI/Tablet/LeaderBoardsGUI", boards);

		Prefabs.Register<CoinStoreGUI>("GUI/Tablet/CoinStoreGUI");
	}
}
