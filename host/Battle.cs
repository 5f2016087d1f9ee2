// The battle parts of the game's main scene, as the Unity scene held them: the in-game HUD (GameGUI, the pause
// panel), the loading hints, the scanner watch, the board's effects, the local player's weapons (host/Weapons.cs) and
// the supports and pickups (host/Supports.cs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;

public static class Battle
{
	// Adds them to the main scene while its objects are still inactive.
	public static void AddTo(GameManager game, GUIManager gui, Board board)
	{
		GameObject managers = game.gameObject;
		managers.AddComponent<GameTime>();
		managers.AddComponent<ScannerLost>().WaitTime = 2f;
		managers.AddComponent<ShadowManager>().UseMeshRenderer = true;
		Hints(managers.AddComponent<HintManager>());

		game.arCamera.gameObject.AddComponent<AutoFocus>();
		GameObject video = Prefabs.Child("BackgroundPlane", game.arCamera.gameObject);
		video.AddComponent<MeshRenderer>();
		video.AddComponent<VideoTextureBehaviour>().back = video;

		GameObject line = Prefabs.Child("GoBackLine", game.arCamera.gameObject);
		line.SetActive(false);
		game.GobackLine = line.AddComponent<ARLine>();
		game.GobackLine.rndr = line.AddComponent<MeshRenderer>();

		HUD(gui.GameGUINormal);
		gui.GameGUIVR = Object.Instantiate(gui.GameGUINormal, gui.GuiParent.transform);
		gui.DownPanel = Prefabs.Add<DownPanelGUI>("DownPanel", gui.GuiParent);
		gui.DownPanel.gameObject.SetActive(false);
		gui.shatterPrefab = Prefabs.Asset<ShattersGUI>("Shatters");
		for (int i = 0; i < 4; i++)
		{
			Prefabs.Add<UIWidget>("Shard", gui.shatterPrefab.gameObject).transform.localPosition = Quaternion.Euler(0f, 0f, 90f * i) * Vector3.up * 200f;
		}

		foreach (GameObject slab in new[] { board.GroundCollider, board.BoardCollider })
		{
			BoxCollider box = slab.GetComponent<BoxCollider>();
			box.center = Vector3.down * 0.05f;
			box.size = new Vector3(3f, 0.1f, 3f);
		}
		// The board's own collider, which Chest's shot ignores; off here, the ground being the two slabs.
		board.gameObject.AddComponent<BoxCollider>().enabled = false;
		board.ShockWavePrefab = Prefabs.Asset<Shockwave>("Shockwave");
		board.ShockWavePrefab.Distance = 1f;
		board.ShockWavePrefab.ColliderCurve = AnimationCurve.Linear(0f, 0f, board.ShockWavePrefab.HitTimeEnd, 1f);
		board.OpenEffectsPrefab = EngineHost.MakePrefab(new GameObject("OpenEffects"));
		CloseEffect close = Prefabs.Asset<CloseEffect>("CloseEffects");
		close.gameObject.AddComponent<AudioSource>();
		close.Movie = Prefabs.Add<VideoPlayer>("Movie", close.gameObject);
		close.Particle = Prefabs.Child("Particle", close.gameObject);
		board.CloseEffectsPrefab = close.gameObject;

		Weapons.AddTo(game.LocalPlayer, gui);
		Supports.AddTo(game, gui);
	}

	// HintManager's lists: per stage number (0 unused) a first-play hint and a stage hint, one rank hint.
	static void Hints(HintManager hints)
	{
		hints.MultiplayerHints = new[] { "Multiplayer" };
		hints.StagesHints = Enumerable.Range(0, Stages.Count + 1).Select(s => new HintManager.StageHint { hints = new[] { "FirstHint", "Hint" }, playFirstOnce = true }).ToList();
		hints.RanksHints = new List<HintManager.RankHint> { new HintManager.RankHint { hint = "RankHint", rank = 1 } };
	}

	// The in-game HUD window: what its code reads from its references.
	static void HUD(GameGUI hud)
	{
		hud.SecondaryWeapon.gameObject.AddComponent<BoxCollider>();
		hud.GemsLabel.gameObject.AddComponent<TweenScale>();
		hud.GemsGlow.gameObject.AddComponent<TweenAlpha>();
		hud.HealthBar.gameObject.AddComponent<TweenScale>();
		hud.HealthBar.HPBars = Enumerable.Range(1, 12).Select(i => Prefabs.Add<UISprite>("Bar" + i, hud.HealthBar.gameObject)).ToArray();
		hud.HealthBar.BarStatuses = new[] { "Green", "Yellow", "Red" };
		Chapters.HUD(hud);
	}
}
