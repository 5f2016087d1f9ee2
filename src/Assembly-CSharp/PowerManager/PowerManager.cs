/*
 * Loads per-game tuning tables from CSV bytes and answers lookups for enemies, weapons, gem
 * rewards, difficulty, traps, revive cost and supported controllers. Load prefers a previously
 * downloaded copy in persistent storage and falls back to a bundled TextAsset. DownloadPowers
 * fetches a new copy, saves it and reloads. LoadData clears and refills the shared static
 * _gameData and controllers, and every row it parses is filed under GameID.Robots. PrefSec is a
 * separate helper that stores PlayerPrefs values as prefixed, masked, checksummed Base64 strings
 * tied to a per-install random secret.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class PowerManager : MonoBehaviour
{
	public static PowerManager Instance;
	
	/// <summary>
	/// Location of the cached downloaded tables; Load reads it, DownloadPowers writes it and Delete
	/// removes it.
	/// </summary>
	public static string PowersPath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "PowerManager.csv");
		}
	}
	
	/// <summary>
	/// Lower-cased controller names from the SupportedControllers table, rebuilt on every LoadData.
	/// </summary>
	public static HashSet<string> controllers = new HashSet<string>();
	/// <summary>
	/// Static, shared across all callers. LoadData fills it with one GameData per GameID value and
	/// reuses existing entries on reload.
	/// </summary>
	public static Dictionary<GameID, GameData> _gameData = new Dictionary<GameID, GameData>();

	/// <summary>
	/// Counts loaded difficulty rows. The clamps elsewhere treat this as the highest valid level,
	/// so they assume levels are numbered 1..count.
	/// </summary>
	public static int DifficultiesCount(GameID game)
	{
		GameData data = GetGameData(game);

		if (data != null)
		{
			return data.difficultyData.Count;
		}

		Debug.LogError("No difficultyData. (something very bad happened)");
		// Falls back to a single level so callers' clamps still have an upper bound.
		return 1;
	}

	/// <summary>
	/// The 500 fallback applies only when the game has no GameData. A loaded game with no Revive
	/// row returns the field's initial value of 0.
	/// </summary>
	public static int GetReviveCost(GameID game)
	{
		GameData data = GetGameData(game);

		if (data != null)
		{
			return data.reviveCost;
		}

		return 500;
	}

	/// <summary>
	/// Two-level lookup: stage first, then enemy type. Returns null and warns when either key is
	/// absent.
	/// </summary>
	public static EnemyData GetEnemyData(GameID game, int stage, EnemyID id)
	{
		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.enemyData.ContainsKey(stage))
			{
				Dictionary<EnemyID, EnemyData> d = data.enemyData[stage];
				if (d != null && d.ContainsKey(id)) return d[id];
			}

			Debug.LogWarning("Just a warning but didnt find enemy data of:" + stage + " " + id);
		}
		return null;
	}

	public static Dictionary<EnemyID, EnemyData> GetAllEnemyData(GameID game, int stage)
	{
		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.enemyData.ContainsKey(stage))
			{
				return data.enemyData[stage];
			}

			Debug.LogWarning("Just a warning but didnt find enemy stage data of:" + stage);
		}
		return null;
	}

	/// <summary>
	/// Derives the difficulty level for the current game state. Multiplayer looks up stage -2 with
	/// the wave as chapter. Survival keeps the stage but uses the wave as chapter. Tutorial always
	/// returns 1.
	/// </summary>
	static public int GetDifficultyLevel()
	{
		GameID game = GameManager.Instance.selectedGame;
		int stageNumber = GameManager.Instance.StageNumber;
		int chapterNumber = GameManager.Instance.ChapterNumber;
		GameManager.Difficulty difficulty = GameManager.Instance.difficulty;

		// Stage -2 matches the rows that DifficultyLevelData builds from tables that have a wave
		// column instead of stage and chapter columns.
		if(Stage.Current != null && GameManager.Instance.IsMultiplayer())
		{
			stageNumber = -2;
			chapterNumber = (Stage.Current as StageMultiplayer).waveNumber;
		}
		else if (Stage.Current != null && GameManager.Instance.IsSurvival())
		{
			chapterNumber = (Stage.Current as StageSurvival).waveNumber;
		}

		// The stage casts above run before this check, so a tutorial still needs a matching stage
		// type when multiplayer or survival is reported.
		if(GameManager.Instance.IsTutorial()) return 1;

		DifficultyLevelData dlevelData = GetDifficultyLevelData(game, stageNumber, chapterNumber);

		int difficultyLevel = dlevelData != null ? dlevelData.Difficulty(difficulty) : 1;

		// A missing row gives 1 before clamping. For example, a row value of 5 with 3 loaded
		// difficulties yields 3, and a value of 0 yields 1.
		return Mathf.Clamp(difficultyLevel, 1, DifficultiesCount(game));
	}

	/// <summary>
	/// Takes both the game and the level from GameManager's current selection.
	/// </summary>
	static public DifficultyData GetDifficultyData()
	{
		GameID game = GameManager.Instance.selectedGame;
		int difficultyLevel = GetDifficultyLevel();

		return GetDifficultyData(game, difficultyLevel);
	}

	static public GemData GetGemsData(GameID game, int stage, int chapter)
	{
		StageChapterPair pair = new StageChapterPair(stage, chapter);

		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.gemsData.ContainsKey(pair))
			{
				return data.gemsData[pair];
			}

			Debug.LogWarning("Just a warning but didnt find gems stage data of:" + stage);
		}
		return null;
	}

	static public DifficultyLevelData GetDifficultyLevelData(GameID game, int stage, int chapter)
	{
		StageChapterPair pair = new StageChapterPair(stage, chapter);

		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.difficultyLevelData.ContainsKey(pair))
			{
				return data.difficultyLevelData[pair];
			}

			Debug.LogWarning("Just a warning but didnt find gems stage data of:" + stage);
		}
		return null;
	}

	/// <summary>
	/// Uses the same stage and chapter derivation as GetDifficultyLevel, minus the multiplayer
	/// case. Returns 0 traps when no row matches.
	/// </summary>
	static public int GetTrapsCount()
	{
		GameID game = GameManager.Instance.selectedGame;
		int stageNumber = GameManager.Instance.StageNumber;
		int chapterNumber = GameManager.Instance.ChapterNumber;
		GameManager.Difficulty difficulty = GameManager.Instance.difficulty;

		if (Stage.Current != null && GameManager.Instance.IsSurvival())
		{
			chapterNumber = (Stage.Current as StageSurvival).waveNumber;
		}

		TrapsLevelData tLevelData = GetTrapLevelData(game, stageNumber, chapterNumber);

		return tLevelData != null ? tLevelData.Traps(difficulty) : 0;
	}

	static public TrapsLevelData GetTrapLevelData(GameID game, int stage, int chapter)
	{
		StageChapterPair pair = new StageChapterPair(stage, chapter);

		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.trapsLevelData.ContainsKey(pair))
			{
				return data.trapsLevelData[pair];
			}

			Debug.LogWarning("Just a warning but didnt find gems stage data of:" + stage);
		}
		return null;
	}

	/// <summary>
	/// The level still comes from the currently selected game's state, while the data comes from
	/// the game passed in.
	/// </summary>
	static public DifficultyData GetDifficultyData(GameID game)
	{
		int difficultyLevel = GetDifficultyLevel();

		return GetDifficultyData(game, difficultyLevel);
	}

	/// <summary>
	/// Clamps the level into 1..DifficultiesCount before the lookup. A gap in level numbering still
	/// returns null with a warning.
	/// </summary>
	static public DifficultyData GetDifficultyData(GameID game, int difficulty)
	{
		difficulty = Mathf.Clamp(difficulty, 1, DifficultiesCount(game));

		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.difficultyData.ContainsKey(difficulty))
			{
				return data.difficultyData[difficulty];
			}

			Debug.LogWarning("Just a warning but didnt find difficulty level of:" + difficulty);
		}
		return null;
	}

	static public WeaponData GetWeaponData(GameID game, WeaponID id)
	{
		GameData data = GetGameData(game);

		if (data != null)
		{
			if (data.weaponData.ContainsKey(id))
			{
				return data.weaponData[id];
			}

			Debug.LogWarning("Just a warning but didnt find weapon id of:" + id);
		}
		return null;
	}

	public void Awake()
	{
		Load();
	}

	/// <summary>
	/// Removing the cached file makes the next Load use the bundled resource. Failures are logged,
	/// not thrown.
	/// </summary>
	public static void Delete()
	{
		try
		{
			if (File.Exists(PowersPath))
				File.Delete(PowersPath);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Awake calls this. A missing file, or an exception while reading or parsing it, falls through
	/// to the bundled "PowerManager" TextAsset.
	/// </summary>
	public static void Load()
	{
		bool loaded = false;

		if (File.Exists(PowersPath))
		{
			try
			{
				LoadData(File.ReadAllBytes(PowersPath));
				loaded = true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// LoadData clears everything first, so a failed partial parse of the cached file is
		// discarded before the fallback is loaded.
		if (!loaded)
		{
			TextAsset t = Resources.Load<TextAsset>("PowerManager");
			if (t)
				LoadData(t.bytes);
		}
	}

	public static GameData GetGameData(GameID game)
	{
		if (_gameData.ContainsKey(game))
		{
			return _gameData[game];
		}

		Debug.LogError("Game ID Not Found:" + game);
		return null;
	}

	/// <summary>
	/// Coroutine. It polls the WWW request once per frame, then logs and stops on error without
	/// touching the current data.
	/// </summary>
	public static IEnumerator DownloadPowers(string url)
	{
		Debug.Log("Downloading Powers File.");
		WWW dwn = new WWW(url);
		while (!dwn.isDone) yield return null;
		if (!string.IsNullOrEmpty(dwn.error))
		{
			Debug.LogError(dwn.error);
			yield break;
		}

		Debug.Log("Downloaded Powers File.");

		try
		{
			// The file is written before parsing, so bytes that fail to parse are still cached.
			// The next Load then catches the error and uses the bundled resource.
			File.WriteAllBytes(PowersPath, dwn.bytes);
			Debug.Log("Saved Powers File.");
			LoadData(dwn.bytes);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Tables are read by name. Each row goes to its Load* helper, and the counts are only logged.
	/// </summary>
	public static void LoadData(byte[] data)
	{
		// Existing GameData objects are emptied rather than replaced. reviveCost is not reset
		// here.
		foreach (KeyValuePair<GameID, GameData> kv in _gameData)
		{
			kv.Value.difficultyData.Clear();
			kv.Value.enemyData.Clear();
			kv.Value.weaponData.Clear();
			kv.Value.gemsData.Clear();
			kv.Value.difficultyLevelData.Clear();
			kv.Value.trapsLevelData.Clear();
		}

		controllers.Clear();

		// Creates a GameData for every enum value, so the Load* helpers'
		// GetGameData(GameID.Robots) finds an entry instead of logging an error.
		foreach (GameID game in Enum.GetValues(typeof(GameID)))
		{
			if (!_gameData.ContainsKey(game))
			{
				_gameData.Add(game, new GameData(game));
			}
		}

		CSVReader reader = new CSVReader(data);

		int enemyDataCount = 0;
		int difficultyDataCount = 0;
		int weaponDataCount = 0;
		int gemDataCount = 0;
		int gemCost = 0;
		int difficultyLevelDataCount = 0;
		int trapDataCount = 0;
		int controllersCount = 0;

		foreach (CSVMap map in reader.GetTable("Powers"))
		{
			LoadEnemyData(map);
			enemyDataCount++;
		}

		foreach (CSVMap map in reader.GetTable("Difficulties"))
		{
			LoadDifficultyData(map);
			difficultyDataCount++;
		}

		foreach (CSVMap map in reader.GetTable("Weapons"))
		{
			LoadWeaponData(map);
			weaponDataCount++;
		}

		foreach (CSVMap map in reader.GetTable("Gems"))
		{
			LoadGemsData(map);
			gemDataCount++;
		}

		// Only the last Revive row's cost survives, in both reviveCost and the logged gemCost.
		foreach (CSVMap map in reader.GetTable("Revive"))
		{
			gemCost = LoadReviveData(map);
		}

		foreach (CSVMap map in reader.GetTable("ClassicDifficulty"))
		{
			LoadDifficultyLevelData(map);
			difficultyLevelDataCount++;
		}

		foreach (CSVMap map in reader.GetTable("ClassicTraps"))
		{
			LoadTrapLevelData(map);
			trapDataCount++;
		}

		// Survival rows go into the same dictionaries as classic rows. They are kept apart because
		// their keys use stage -2 with the wave as chapter.
		foreach (CSVMap map in reader.GetTable("SurvivalDifficulty"))
		{
			LoadDifficultyLevelData(map);
			difficultyLevelDataCount++;
		}

		foreach (CSVMap map in reader.GetTable("SurvivalTraps"))
		{
			LoadTrapLevelData(map);
			trapDataCount++;
		}

		foreach (CSVMap map in reader.GetTable("SupportedControllers"))
		{
			LoadControllers(map);
			controllersCount ++;
		}

		DebugEx.Log(new object[] { "Loaded", enemyDataCount, "Enemy Data." });
		DebugEx.Log(new object[] { "Loaded", difficultyDataCount, "Difficulty Data." });
		DebugEx.Log(new object[] { "Loaded", weaponDataCount, "Weapon Data." });
		DebugEx.Log(new object[] { "Loaded", gemDataCount, "Gems Data." });
		DebugEx.Log(new object[] { "Loaded", gemCost, "Gem cost." });
		DebugEx.Log(new object[] { "Loaded", controllersCount, "Controllers" });
		DebugEx.Log(new object[] { "Loaded", trapDataCount, "Trap data." });
		DebugEx.Log(new object[] { "Loaded", difficultyLevelDataCount, "Difficulty data." });
	}

	/// <summary>
	/// A row without a "cost" column sets 500.
	/// </summary>
	public static int LoadReviveData(CSVMap data)
	{
		int gemCost = data.Int("cost", 500);

		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			game.reviveCost = gemCost;
		}

		return gemCost;
	}

	/// <summary>
	/// Groups enemy rows by their stage number, creating the inner dictionary on the stage's first
	/// row.
	/// </summary>
	public static void LoadEnemyData(CSVMap data)
	{
		EnemyData eD = new EnemyData(data);

		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			Dictionary<EnemyID, EnemyData> stage;
			if (!game.enemyData.TryGetValue(eD.stage, out stage))
			{
				stage = new Dictionary<EnemyID, EnemyData>();
				game.enemyData.Add(eD.stage, stage);
			}
			// Dictionary.Add throws on a repeated stage/type pair, which aborts the rest of
			// LoadData.
			stage.Add(eD.type, eD);
		}
	}

	/// <summary>
	/// Names are stored lower-cased.
	/// </summary>
	public static void LoadControllers(CSVMap data)
	{
		SupportedController eD = new SupportedController(data);
		if(!controllers.Contains(eD.name)) controllers.Add(eD.name.ToLower());
	}

	/// <summary>
	/// Keyed by the row's level. A repeated level throws from Dictionary.Add.
	/// </summary>
	public static void LoadDifficultyData(CSVMap data)
	{
		DifficultyData eD = new DifficultyData(data);

		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			game.difficultyData.Add(eD.level, eD);
		}
	}

	public static void LoadGemsData(CSVMap data)
	{
		GemData eD = new GemData(data);

		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			game.gemsData.Add(new StageChapterPair(eD.stage, eD.chapter), eD);
		}
	}

	public static void LoadDifficultyLevelData(CSVMap data)
	{
		DifficultyLevelData eD = new DifficultyLevelData(data);

		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			game.difficultyLevelData.Add(new StageChapterPair(eD.stage, eD.chapter), eD);
		}
	}
	
	public static void LoadTrapLevelData(CSVMap data)
	{
		TrapsLevelData eD = new TrapsLevelData(data);
		
		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			game.trapsLevelData.Add(new StageChapterPair(eD.stage, eD.chapter), eD);
		}
	}

	public static void LoadWeaponData(CSVMap data)
	{
		WeaponData eD = new WeaponData(data);

		GameData game = GetGameData(GameID.Robots);
		if (game != null)
		{
			game.weaponData.Add(eD.id, eD);
		}
	}

	/// <summary>
	/// Holds all lookup tables for one game. The instances live in _gameData and are cleared and
	/// refilled in place by LoadData.
	/// </summary>
	public class GameData
	{
		public GameID game;
		/// <summary>
		/// Keyed by stage, then by enemy type.
		/// </summary>
		public Dictionary<int, Dictionary<EnemyID, EnemyData>> enemyData = new Dictionary<int, Dictionary<EnemyID, EnemyData>>();
		public Dictionary<int, DifficultyData> difficultyData = new Dictionary<int, DifficultyData>();
        public Dictionary<StageChapterPair, GemData> gemsData = new Dictionary<StageChapterPair, GemData>();
		public Dictionary<StageChapterPair, DifficultyLevelData> difficultyLevelData = new Dictionary<StageChapterPair, DifficultyLevelData>();
		public Dictionary<StageChapterPair, TrapsLevelData> trapsLevelData = new Dictionary<StageChapterPair, TrapsLevelData>();
		public Dictionary<WeaponID, WeaponData> weaponData = new Dictionary<WeaponID, WeaponData>();
		/// <summary>
		/// Starts at 0 and is set only by LoadReviveData.
		/// </summary>
		public int reviveCost;

		public GameData(GameID game)
		{
			this.game = game;
		}
	}
}

/// <summary>
/// Per-level multipliers read from the Difficulties table. Missing columns default to 0.
/// </summary>
public class DifficultyData
{
	public int level;
	public float damage;
	public float speed;
	public float fireRate;
	public float spawnDelay;

	public DifficultyData(CSVMap data)
	{
		level = data.Int("level", 0);
		spawnDelay = data.Float("additional spawn delay", 0);
		speed = data.Float("speed", 0);
		fireRate = data.Float("fire rate", 0);
		damage = data.Float("damage", 0);
	}
}

/// <summary>
/// One enemy row: life, stage, type, and three attack damage and speed values indexed by attack
/// slot.
/// </summary>
public class EnemyData
{
	public float hp;
	public float[] attack_damage;
	public float[] attack_speed;
	public EnemyID type;
	public int stage;
	
	public EnemyData(CSVMap data)
	{
		hp = data.Float("life", 0);
		stage = data.Int("stage", 0);
		// Enum.Parse throws when the type name is empty or not an EnemyID member.
		type = (EnemyID)Enum.Parse(typeof(EnemyID), data.String("type", string.Empty));
		attack_damage = new float[3];
		attack_speed = new float[3];
		attack_damage[0] = data.Float("attack damage 1", 0);
		attack_damage[1] = data.Float("attack damage 2", 0);
		attack_damage[2] = data.Float("attack damage 3", 0);
		attack_speed[0] = data.Float("attack speed 1", 0);
		attack_speed[1] = data.Float("attack speed 2", 0);
		attack_speed[2] = data.Float("attack speed 3", 0);
	}

	/// <summary>
	/// Maps Attack1..Attack3 to indexes 0..2. Any other value logs an error and uses slot 0.
	/// GetAttackDamage works the same way.
	/// </summary>
	public float GetAttackSpeed(AttackScript.AttackType type)
	{
		switch (type)
		{
			case AttackScript.AttackType.Attack1:
				return attack_speed[0];
			case AttackScript.AttackType.Attack2:
				return attack_speed[1];
			case AttackScript.AttackType.Attack3:
				return attack_speed[2];
		}
		
		Debug.LogError("Attack type:" + type + " does not exists.");
		return attack_speed[0];
	}
	
	public float GetAttackDamage(AttackScript.AttackType type)
	{
		switch (type)
		{
			case AttackScript.AttackType.Attack1:
				return attack_damage[0];
			case AttackScript.AttackType.Attack2:
				return attack_damage[1];
			case AttackScript.AttackType.Attack3:
				return attack_damage[2];
		}
		
		Debug.LogError("Attack type:" + type + " does not exists.");
		return attack_damage[0];
	}
}

/// <summary>
/// Dictionary key for per-chapter tables. Struct equality compares both fields, so a newly built
/// pair finds a stored one with the same numbers.
/// </summary>
public struct StageChapterPair
{
	public int stage;
	public int chapter;
	
	public StageChapterPair(int stage, int chapter)
	{
		this.stage = stage;
		this.chapter = chapter;
	}
}

public class GemData
{
	public int stage;
	public int chapter;
	public int gems;
	public int firstWin;
	
	public GemData(CSVMap data)
	{
		stage = data.Int("stage", 0);
		chapter = data.Int("chapter", 0);
		gems = data.Int("gems", 0);
		firstWin = data.Int("firstWin", 0);
	}
}

public class WeaponData
{
	public float damage;
	public float cooldown;
	public WeaponID id;
	
	public WeaponData(CSVMap data)
	{
		damage = data.Float("damage", 0);
		cooldown = data.Float("cooldown", 0);
		id = (WeaponID)Enum.Parse(typeof(WeaponID), data.String("weapon", string.Empty));
	}
}

/// <summary>
/// Maps a stage and chapter, or a wave, to a difficulty level for each of the three GameManager
/// difficulties.
/// </summary>
public class DifficultyLevelData
{
	public int stage;
	public int chapter;
	public int easy;
	public int medium;
	public int hard;

	public DifficultyLevelData(CSVMap data)
	{
		// Rows need both columns to count as stage/chapter rows. Otherwise they are wave rows
		// keyed under stage -2.
		if (data.ContainsKey("stage") && data.ContainsKey("chapter"))
		{
			stage = data.Int("stage", 0);
			chapter = data.Int("chapter", 0);
		}
		else
		{
			stage = -2;
			chapter = data.Int("wave", 0);
		}
		easy = data.Int("easy", 0);
		medium = data.Int("medium", 0);
		hard = data.Int("hard", 0);
	}

	/// <summary>
	/// An unrecognised difficulty logs an error and returns the easy value. TrapsLevelData.Traps
	/// does the same.
	/// </summary>
	public int Difficulty(GameManager.Difficulty difficulty)
	{
		switch (difficulty)
		{
			case GameManager.Difficulty.Easy:
				return easy;
			case GameManager.Difficulty.Medium:
				return medium;
			case GameManager.Difficulty.Hard:
				return hard;
		}

		Debug.LogError("DifficultyLevelData Unkown difficulty:" + (int)difficulty);
		return easy;
	}
}

/// <summary>
/// Same row layout and keying as DifficultyLevelData, but the values are trap counts.
/// </summary>
public class TrapsLevelData
{
	public int stage;
	public int chapter;
	public int easy;
	public int medium;
	public int hard;
	
	public TrapsLevelData(CSVMap data)
	{
		if (data.ContainsKey("stage") && data.ContainsKey("chapter"))
		{
			stage = data.Int("stage", 0);
			chapter = data.Int("chapter", 0);
		}
		else
		{
			stage = -2;
			chapter = data.Int("wave", 0);
		}
		easy = data.Int("easy", 0);
		medium = data.Int("medium", 0);
		hard = data.Int("hard", 0);
	}
	
	public int Traps(GameManager.Difficulty difficulty)
	{
		switch (difficulty)
		{
			case GameManager.Difficulty.Easy:
				return easy;
			case GameManager.Difficulty.Medium:
				return medium;
			case GameManager.Difficulty.Hard:
				return hard;
		}
		
		Debug.LogError("TrapsLevelData Unkown difficulty:" + (int)difficulty);
		return easy;
	}
}

public class SupportedController
{
	public string name;

	public SupportedController(CSVMap data)
	{
		name = data.String("name", string.Empty);
	}
}
/// <summary>
/// Wraps PlayerPrefs so that, while useEncryption is on, values are stored as strings that encrypt
/// writes and decrypt reads back and verifies.
/// </summary>
public static class PrefSec
{
	/// <summary>
	/// When false, every method passes straight through to PlayerPrefs with its native int, float
	/// or string type.
	/// </summary>
	public static bool useEncryption = true;
	
	/// <summary>
	/// -1 marks "not loaded yet". GenerateNewSecret never returns -1, so a loaded value is never
	/// mistaken for the marker.
	/// </summary>
	static int _secret = -1;
	
	/// <summary>
	/// Loaded once and then cached. The first read either loads the stored "App" int or stores a
	/// new random one. Values written under another install's secret fail decrypt's check.
	/// </summary>
	public static int secret
	{
		get
		{
			if (_secret != -1)
			{
				return _secret;
			}
			
			// The default argument is evaluated even when "App" exists, but the unused result is
			// discarded.
			_secret = PlayerPrefs.GetInt("App", GenerateNewSecret());
			PlayerPrefs.SetInt("App", _secret);
			PlayerPrefs.Save();
			
			return _secret;
		}
	}
	
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}
	
	/// <summary>
	/// Draws 4 random bytes and masks off the sign bit, giving 0..int.MaxValue. The modulo and +100
	/// map that to 100..int.MaxValue-1.
	/// </summary>
	public static int GenerateNewSecret()
	{
		byte[] bytes = new byte[4];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
		{
			rng.GetBytes(bytes);
		}
		// For example, bytes giving -5 become 2147483643, which the next line maps to 2147483643 %
		// 2147483547 + 100 = 196.
		int value = BitConverter.ToInt32(bytes, 0) & int.MaxValue;
		return 100 + value % (int.MaxValue - 100);
	}
	
	/// <summary>
	/// Returns def when the key is missing, lacks the prefix, fails the checksum or carries a
	/// different secret.
	/// </summary>
	public static string GetString(string key, string def)
	{
		if (!useEncryption)
		{
			return PlayerPrefs.GetString(key, def);
		}
		
		if (HasKey(key))
		{
			bool encrypted;
			string outstring = decrypt(PlayerPrefs.GetString(key), out encrypted);
			if (!encrypted) return def;
			return outstring;
		}
		
		return def;
	}
	
	/// <summary>
	/// Same validity rules as GetString, then parses the decrypted text as an int.
	/// </summary>
	public static int GetInt(string key, int def)
	{
		if (!useEncryption)
		{
			return PlayerPrefs.GetInt(key, def);
		}
		
		if (HasKey(key))
		{
			bool encrypted;
			string outstring = decrypt(PlayerPrefs.GetString(key), out encrypted);
			if (!encrypted) return def;
			return int.Parse(outstring);
		}
		
		return def;
	}
	
	/// <summary>
	/// Reports true when encryption is off, so the Sync* methods leave values alone in that mode.
	/// </summary>
	public static bool IsStringEncrypted(string str)
	{
		if (!useEncryption) return true;

		return str != null && str.Length > 0 && str[0] == (char)171;
	}
	
	public static float GetFloat(string key, float def)
	{
		if (!useEncryption)
		{
			return PlayerPrefs.GetFloat(key, def);
		}
		
		if (HasKey(key))
		{
			bool encrypted;
			string outstring = decrypt(PlayerPrefs.GetString(key), out encrypted);
			if (!encrypted) return def;
			return float.Parse(outstring);
		}
		
		return def;
	}
	
	/// <summary>
	/// Unlike the two-argument overload, this returns the decrypted text even when the validity
	/// checks fail, and an empty string for unprefixed values.
	/// </summary>
	public static string GetString(string key)
	{
		if (!useEncryption)
		{
			return PlayerPrefs.GetString(key);
		}
		
		return decrypt(PlayerPrefs.GetString(key));
	}
	
	/// <summary>
	/// Goes through GetInt(key, 0), so a missing or invalid value reads as 0.
	/// </summary>
	public static int GetInt(string key)
	{
		if (!useEncryption)
		{
			return PlayerPrefs.GetInt(key);
		}
		
		return GetInt(key, 0);
	}
	
	public static float GetFloat(string key)
	{
		if (!useEncryption)
		{
			return PlayerPrefs.GetFloat(key);
		}
		
		return GetFloat(key, 0f);
	}
	
	/// <summary>
	/// Converts a value stored as a plain int into the encrypted string form. It returns early when
	/// the stored string already carries the prefix.
	/// </summary>
	public static void SyncInt(string key, int def)
	{
		string val = PlayerPrefs.GetString(key, string.Empty);
		
		if (IsStringEncrypted(val)) return;
		
		int oi = PlayerPrefs.GetInt(key, def);
		// The old int entry is deleted before SetInt writes the key back as a string.
		PlayerPrefs.DeleteKey(key);
		SetInt(key, oi);
	}
	
	public static void SyncFloat(string key, float def)
	{
		string val = PlayerPrefs.GetString(key, string.Empty);
		
		if (IsStringEncrypted(val)) return;
		
		float oi = PlayerPrefs.GetFloat(key, def);
		PlayerPrefs.DeleteKey(key);
		SetFloat(key, oi);
	}
	
	/// <summary>
	/// If the key is absent, the def value itself is encrypted and stored, so this call creates the
	/// key.
	/// </summary>
	public static void SyncString(string key, string def)
	{
		string os = PlayerPrefs.GetString(key, def);
		
		if (IsStringEncrypted(os)) return;
		
		SetString(key, os);
	}
	
	public static void SyncInt(string key)
	{
		string val = PlayerPrefs.GetString(key, string.Empty);
		
		if (IsStringEncrypted(val)) return;
		
		int oi = PlayerPrefs.GetInt(key);
		PlayerPrefs.DeleteKey(key);
		SetInt(key, oi);
	}
	
	public static void SyncFloat(string key)
	{
		string val = PlayerPrefs.GetString(key, string.Empty);
		
		if (IsStringEncrypted(val)) return;
		
		float oi = PlayerPrefs.GetFloat(key);
		PlayerPrefs.DeleteKey(key);
		SetFloat(key, oi);
	}
	
	public static void SyncString(string key)
	{
		string val = PlayerPrefs.GetString(key, string.Empty);
		
		if (IsStringEncrypted(val)) return;
		
		string os = PlayerPrefs.GetString(key);
		
		if (IsStringEncrypted(os)) return;
		
		SetString(key, os);
	}
	
	public static void SetInt(string key, int val)
	{
		if (!useEncryption)
		{
			PlayerPrefs.SetInt(key, val);
			return;
		}
		
		PlayerPrefs.SetString(key, encrypt(val.ToString()));
	}
	
	public static void SetFloat(string key, float val)
	{
		if (!useEncryption)
		{
			PlayerPrefs.SetFloat(key, val);
			return;
		}
		
		PlayerPrefs.SetString(key, encrypt(val.ToString()));
	}
	
	public static void SetString(string key, string val)
	{
		if (!useEncryption)
		{
			PlayerPrefs.SetString(key, val);
			return;
		}
		
		PlayerPrefs.SetString(key, encrypt(val));
	}
	
	/// <summary>
	/// Layout: BinaryWriter's length-prefixed string, then the secret XOR a fixed mask, then an
	/// 8-byte sum over those bytes. Every byte is then XOR-masked by position, Base64-encoded and
	/// given a leading marker character.
	/// </summary>
	static string encrypt(string val)
	{
		if (!useEncryption)
		{
			return val;
		}
		
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		if (val == null) val = string.Empty;
		// A null value is written as an empty string, so decrypt returns "" rather than null.
		w.Write(val);
		w.Write(secret ^ 0x12345678);
		byte[] buff = ms.ToArray();
		// Covers only the string and secret bytes written so far. decrypt recomputes the sum over
		// the same range using the reader's position.
		long checksum = 0;
		for (int i = 0; i < buff.Length; i++)
		{
			checksum += buff[i] ^ 0x96;
		}
		w.Write(checksum);
		buff = ms.ToArray();
		// The mask is the index XOR 0x25, truncated to a byte. For example, index 1 uses 0x24 and
		// index 0 uses 0x25. decrypt applies the same XOR to undo it.
		for (int i = 0; i < buff.Length; i++)
		{
			buff[i] = (byte)(buff[i] ^ (i ^ 0x25));
		}
		// decrypt tests this marker to tell encrypted values from plain ones.
		return '«' + Convert.ToBase64String(buff);
	}
	
	static string decrypt(string buff)
	{
		bool encrypted;
		return decrypt(buff, out encrypted);
	}
	
	/// <summary>
	/// Reverses encrypt. encrypted stays true for null or empty input and is false for a missing
	/// marker, checksum mismatch or different secret. Malformed Base64 throws instead.
	/// </summary>
	static string decrypt(string buff, out bool encrypted)
	{
		encrypted = true;
		
		if (!useEncryption)
		{
			return buff;
		}
		
		if (string.IsNullOrEmpty(buff))
		{
			return buff;
		}
		
		// Compares the low byte of the first character with the marker that encrypt prepends.
		if ((byte)buff[0] != 171)
		{
			encrypted = false;
			return string.Empty;
		}
		
		byte[] utfString = Convert.FromBase64String(buff.Substring(1));
		// Undoes the position mask before the BinaryReader parses the bytes.
		for (long i = 0; i < utfString.Length; i++)
		{
			utfString[i] = (byte)(utfString[i] ^ (i ^ 0x25));
		}
		MemoryStream ms = new MemoryStream(utfString);
		BinaryReader r = new BinaryReader(ms);
		string str = r.ReadString();
		int checksumInt = r.ReadInt32() ^ 0x12345678;
		long checksum = 0;
		// After reading the string and the secret int, ms.Position equals the length encrypt
		// summed over.
		for (int i = 0; i < ms.Position; i++)
		{
			checksum += utfString[i] ^ 0x96;
		}
		long checksumLong = r.ReadInt64();
		// On mismatch the decoded string is still returned. Callers decide whether to use it based
		// on the flag.
		if (checksumLong != checksum || checksumInt != secret)
		{
			encrypted = false;
		}
		return str;
	}
}
