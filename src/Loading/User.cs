/*
 * Holds the player's profile and per-chapter progress, plus a static current user that is created
 * on first access. Progress is a game → stage → chapter tree built fresh from the stage
 * configuration and then filled from either the locally saved JSON or a server login response.
 * Saved or received chapters missing from that tree are logged and skipped. Changes go through
 * Save, which writes JSON and flags to the prefs store and can also upload to the server. The
 * static OnChange, OnLogin and OnLogout actions notify listeners, and event methods report play
 * and account activity to analytics and the server API.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.Analytics;
using System.Linq;

public class User {
	/// <summary>
	/// Shared across users; restored from the "BoardShown" pref when Current is first built and
	/// written back by SaveData. The non-demo constructor path, ActiveUser, MainBoardSeen and
	/// DemoUser set it to true.
	/// </summary>
	public static bool BoardShown;
	public string Country;
	public string Email;
	public string FirstName;
	public string LastName;
	public string Nickname;
	public enum Sex{Male, Female}
	public Sex Gender;
	public string Token;
	public string UserID;
	public bool IsFB;
	public bool firstLogin;
	public Texture2D Picture;
	
	public int Gems;
	
	public List<GameData> gamesData;
	
	public DateTime CreateDateTime;
	public DateTime UpdateDateTime;
	public int ActiveDays;

	public bool ReadMessages;
	public bool GotWelcomePrize;
	
	//true until the full game is bought
	public bool IsDemo = true;
	
	public static int NewUserGems = 0;
	
	/// <summary>
	/// Builds the empty progress tree first, so callers can then fill chapters by lookup. An empty
	/// nickname falls back to the first name, and a non-demo user also sets the static BoardShown.
	/// The id is passed to Unity Analytics.
	/// </summary>
	public User(string userid, string token, string first, string last, string nickname, string email, bool newUser, string gender, string country, DateTime updateTime, DateTime createTime, int activeDays, bool isFB, int gems, bool isDemo, bool server = true) {
		CreateAndResetGameData();
		UserID = userid;
		Token = token;
		FirstName = first;
		LastName = last;
		Nickname = nickname;
		ReadMessages = false;

		if(string.IsNullOrEmpty(Nickname)) {
			Nickname = FirstName;
		}
		Email = email;
		Gems = gems;
				
		Country = country;
		
		ActiveDays = activeDays;
		UpdateDateTime = updateTime;
		
		IsFB = isFB;
		CreateDateTime = createTime;
		
		IsDemo = isDemo;
		
		if(!isDemo) {
			BoardShown = true;
		}
		firstLogin = newUser;
		// Null, empty, or any value whose first letter is m or M gives Male; everything else gives
		// Female. For example "female" gives Female and "" gives Male.
		Gender = (Sex)(string.IsNullOrEmpty(gender) || gender.ToLower()[0] == 'm' ? 0 : 1);
		Analytics.SetUserId(UserID);
	}
	
	public void BlackMagic() {
	}
	
	public void LoadProfilePicture() {
		if(Gender == Sex.Male) {
			Picture = Resources.Load("DefaultM") as Texture2D;
		}
		else {
			Picture = Resources.Load("DefaultF") as Texture2D;
		}
	}
	
	/// <summary>
	/// Backing field for Current; Logout clears it so the next Current access builds the user
	/// again.
	/// </summary>
	private static User current;
	
	/// <summary>
	/// On first access this runs the version checks, reloads the language version and BoardShown,
	/// and restores the user from saved JSON. When no JSON is saved it builds a default demo user
	/// with placeholder details and 3500 gems. It then loads the profile picture and fires OnLogin
	/// and then OnChange. Later calls return the cached user.
	/// </summary>
	public static User Current {
		get {
			if(current == null) {
				VersionChecks();
				langVersion = new Version(PrefSec.GetString("LangVer", langVersion.ToString()));
				
				BoardShown = PrefSec.GetInt("BoardShown", 0) == 1;
				string jsonString = PrefSec.GetString("Torderio", null);
				if (jsonString != null) {
					current = UserFromJSon(jsonString);
				}
				else {
					current = new User("0","0", "Player", string.Empty, "Player", "player@torderio.example", true, "m", 
						"Israel", DateTime.Now, DateTime.Now, 1, false, 3500, true, false);
				}
				current.LoadProfilePicture();
				OnLogin.SafeCall();
				OnChange.SafeCall();
			}
			return current;
		}
	}
	
	/// <summary>
	/// These start as empty delegates, so direct calls such as OnChange() need no null check as
	/// long as no one assigns null.
	/// </summary>
	public static System.Action OnChange = () => {};
	public static System.Action OnLogout = () => {};
	public static System.Action OnLogin = () => {};
	
	
	/// <summary>
	/// Serializes the profile plus a nested Games list (game → "List" of stages → "List" of
	/// chapters) to JSON for local storage. IsFB, IsDemo and the counters go in as native values.
	/// Other flags, dates and doubles go in as strings, and UserFromJSon parses them back field by
	/// field.
	/// </summary>
	public static string JSONFromUser(User user) {
		var dict = new Dictionary<string, object>();
		dict.Add("Country", user.Country);
		dict.Add("FirstName", user.FirstName);
		dict.Add("LastName", user.LastName);
		dict.Add("Email", user.Email);
		dict.Add("Gender", user.Gender.ToString());
		dict.Add("Token", user.Token);
		dict.Add("UserID", user.UserID);
		dict.Add("IsFB", user.IsFB);
		dict.Add("firstLogin", user.firstLogin.ToString());
		dict.Add("Nickname", user.Nickname);
		dict.Add("Gems", user.Gems);
		dict.Add("CreateDateTime", user.CreateDateTime.ToString());
		dict.Add("UpdateDateTime", user.UpdateDateTime.ToString());
		dict.Add("ActiveDays", user.ActiveDays);
		dict.Add("ReadMessages", user.ReadMessages.ToString());
		dict.Add("GotWelcomePrize", user.GotWelcomePrize.ToString());
		dict.Add("IsDemo", user.IsDemo);
		
		
		var data = new List<Dictionary<string,object>>();
		
		foreach(GameData game in user.gamesData) {
			var gameDict = new Dictionary<string, object>();
			var stagesData = new List<Dictionary<string,object>>();
			gameDict.Add("GameID", (int)game.GameId);
			foreach(StageData stage in game.stages) {
				var stageDict = new Dictionary<string, object>();
				var chapterData = new List<Dictionary<string, object>>();
				stageDict.Add("StageID", stage.StageId);
				foreach(ChapterData chapter in stage.chapters) {
					var chapterDict = new Dictionary<string, object>();
					chapterDict.Add("ChapterID", chapter.ChapterId);
					chapterDict.Add("Wins", chapter.Wins);
					chapterDict.Add("Loses", chapter.Loses);
					chapterDict.Add("maxScore", chapter.ScoreRaw().ToString());
					chapterDict.Add("maxScoreTimestamp", chapter.maxScoreTimestamp.ToString());
					chapterDict.Add("difficulty", chapter.difficulty);
					chapterDict.Add("duration", chapter.duration.ToString());
					chapterDict.Add("updated_at", chapter.updated_at.ToString());
					chapterDict.Add("isDirty", chapter.isDirty.ToString());
					chapterDict.Add("GamesTillWin", chapter.GamesTillWin);
					chapterData.Add(chapterDict);
				}
				stageDict.Add("List", chapterData);
				stagesData.Add(stageDict);
			}
			gameDict.Add("List",stagesData);
			data.Add(gameDict);
		}
		dict.Add("Games", data);
		
		return Json.Serialize(dict);
	}
	
	/// <summary>
	/// A real bool is returned as is. A string gives true only for "true", "True" or "TRUE" and
	/// false for any other text, ignoring the default. Null and every other type return
	/// defaultValue.
	/// </summary>
	public static bool BooleanFromObject(object obj, bool defaultValue = false)
	{
		if (obj is bool)
		{
			return (bool)obj;
		}

		if (obj is string)
		{
			string text = (string)obj;
			if (text == "true" || text == "True" || text == "TRUE")
			{
				return true;
			}

			return false;
		}

		return defaultValue;
	}

	/// <summary>
	/// Inverse of JSONFromUser; missing required keys or wrong types throw. The user is created
	/// with a fresh tree, then only chapters found by id receive the saved counters, scores,
	/// timestamps and dirty flag.
	/// </summary>
	public static User UserFromJSon(string json) {
		var dict = Json.Deserialize(json) as Dictionary<string,object>;
		
		string country = dict["Country"] as string;
		string firstName = dict["FirstName"] as string;
		string lastName = dict["LastName"] as string;
		string email = dict["Email"] as string;
		string gender = dict["Gender"] as string;
		string token = dict["Token"] as string;
		string userID = dict["UserID"] as string;
		bool isFB = BooleanFromObject(dict["IsFB"], false);
		bool newUser = (string) dict["firstLogin"] == "true";
		string nickname = dict["Nickname"] as string;
		// MiniJSON parses whole numbers as long, so they are unboxed to long before narrowing to
		// int.
		int gems = (int)((long)dict["Gems"]);
		// A present key is read with true as the fallback for non-bool, non-string values. An
		// absent key also yields demo.
		bool isDemo = (dict.ContainsKey("IsDemo") && BooleanFromObject(dict["IsDemo"], true));
		if(!dict.ContainsKey("IsDemo")) {
			isDemo = true;//compatible with older version where there was no isDemo
		}
		
		DateTime createdTime = DateTime.Parse(dict["CreateDateTime"] as string);
		DateTime updateTime = DateTime.Parse(dict["UpdateDateTime"] as string);
		
		int activeDays = (int)(long)(dict["ActiveDays"]);
		
		bool readMessages = BooleanFromObject(dict["ReadMessages"]);
		bool gotWelcome = BooleanFromObject(dict["GotWelcomePrize"]);
		
		// The new-user flag is always false here, so a restored user never has firstLogin set.
		// Read state and the welcome prize are applied after construction.
		User obj = new User(userID, token, firstName, lastName, nickname, email, false, 
			gender, country, updateTime, createdTime,activeDays,isFB, gems,isDemo,false);
		obj.ReadMessages = readMessages;
		obj.GotWelcomePrize = gotWelcome;
		
		var games = dict["Games"] as List<object>;
		foreach(Dictionary<string,object> gameDict in games) {
			var gameId = (int)(long)gameDict["GameID"];
			var stages = gameDict["List"] as List<object>;
			foreach(Dictionary<string,object> stageDict in stages) {
				var stageId = (int)(long)stageDict["StageID"];
				var chapters = stageDict["List"] as List<object>;
				foreach(Dictionary<string,object> chapterDict in chapters) {
					var chapter = (int)(long)chapterDict["ChapterID"];
					ChapterData data = obj.GetChapterData((GameID)gameId, stageId, chapter);
					if(data == null) {
						DebugEx.Log(new object[]{"Chapter Data not found", gameId, stageId, chapter});
						continue;
					}
					data.Wins = (int)(long)chapterDict["Wins"];
					data.Loses = (int)(long)chapterDict["Loses"];
					data.GamesTillWin = (int)(long)chapterDict["GamesTillWin"];
					data.SetScoreRaw(double.Parse(chapterDict["maxScore"] as string));
					data.maxScoreTimestamp = DateTime.Parse(chapterDict["maxScoreTimestamp"] as string);
					data.updated_at = DateTime.Parse(chapterDict["updated_at"] as string);
					data.difficulty = (float)Convert.ToDouble(chapterDict["difficulty"]);
					data.duration = double.Parse(chapterDict["duration"] as string);
					data.isDirty = BooleanFromObject(chapterDict["isDirty"]);
				}
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Runs before the saved user is read: localization first, then a possible purge of power data
	/// on an app-version upgrade.
	/// </summary>
	public static void VersionChecks() {
		UpgradeToLocalLocalization();
		checkUpgradeVersion();
	}

	public bool IAPFull() {
		return TorderioStore.HasFullGame();
	}

	/// <summary>
	/// True if the full game was bought in the store or the account itself is not in demo mode.
	/// </summary>
	public bool HaveFullGame() {
		return IAPFull() || !IsDemo;
	}
	
	/// <summary>
	/// If the built-in language version is newer than the stored one, it downloads resources for
	/// the built-in version and keeps it. Otherwise it adopts the stored version. Parse errors from
	/// a bad stored string are logged, leaving langVersion unchanged.
	/// </summary>
	private static void UpgradeToLocalLocalization() {
		try {
			Version langFileVersion = new Version(PrefSec.GetString("LangVer", langVersion.ToString()));
			if(langVersion > langFileVersion) {
				DebugEx.Log(new object[]{"Local language file is newer!", langVersion, langFileVersion});
				VersionChecker.DownloadResource(langVersion);
				langFileVersion = langVersion;
			}
			langVersion = langFileVersion;
		}
		catch(System.Exception e) {
			Debug.LogException(e);
		}
	}
	
	/// <summary>
	/// A missing "Version" pref reads as 0.0, so a first run also counts as older and calls
	/// PowerManager.Delete. SaveVersion later stores the current version, so the delete does not
	/// repeat.
	/// </summary>
	private static void checkUpgradeVersion() {
		Version last = new Version(PrefSec.GetString("Version", "0.0"));
		if(last < version) {
			PowerManager.Delete();
		}
	}
	
	/// <summary>
	/// Returns the saved nickname only when the "FB" pref is 0, and empty otherwise.
	/// </summary>
	public static string LastNickname {
		get {
			return PrefSec.GetInt("FB") == 0 ? PrefSec.GetString("Nickname", string.Empty) : string.Empty;
		}
	}
	
	/// <summary>
	/// Always writes locally. Server uploads of game data and user fields start as coroutines only
	/// when requested and the id is not "-1". Reading Current here creates the user if none exists
	/// yet.
	/// </summary>
	public static void Save(bool shouldUpdateServer = false) {
		Current.SaveData();
		if (shouldUpdateServer && Current.UserID != "-1") {
			ServerAPI.Instance.StartCoroutine(TorderioServerAPI.UpdateGameData(Current.gamesData, true, 5f));
		
			var request = new Request();
			ServerAPI.Instance.StartCoroutine(TorderioServerAPI.UpdateUser(Localization.Get("ISO"),Current.Gems,1,ServerAPI.UDID, request, false, 5f));
			
		}
	}
	
	/// <summary>
	/// Defaults to 1, so this reports true until SetFirstOpen stores 0 and flushes prefs.
	/// </summary>
	public static bool FirstOpen() {
		return PrefSec.GetInt("FirstOpen", 1) == 1;
	}
	
	public static void SetFirstOpen() {
		PrefSec.SetInt("FirstOpen", 0);
		PlayerPrefs.Save();
	}
	
	public static Version version = new Version(1,4,0);//if upgraded, delete the saves...
	public static Version langVersion = new Version(1,360);
	
	/// <summary>
	/// Records the language and app versions that the startup checks compare against. Flushing is
	/// optional because SaveData flushes afterwards anyway.
	/// </summary>
	public static void SaveVersion(bool prefsSave = false) {
		PrefSec.SetString("LangVer", langVersion.ToString());
		PrefSec.SetString("Version", version.ToString());
		
		if(prefsSave) {
			PlayerPrefs.Save();
		}
	}
	
	private IEnumerator nothing() {
		yield break;
	}
	
	//only if iap was purchased!
	public static void ActiveUser() {
		// Leaves demo mode, resets the demo progress (which itself saves and notifies), then saves
		// and notifies again before sending the activation event.
		Current.IsDemo = false;
		BoardShown = true;
		
		ResetDemoData();
		
		Save();
		OnChange();
		
		Current.EventActivation();
	}
	
	/// <summary>
	/// Clears the survival chapter's wins, losses and games-till-win and gives stage 1 chapter 1
	/// one win. Both are marked dirty so a later upload includes them. Any exception is logged
	/// rather than thrown.
	/// </summary>
	public static void ResetDemoData() {
		try {
			var survivalData = Current.GetSurvivalChapter();
			if (survivalData != null) {
				survivalData.Wins = 0;
				survivalData.Loses = 0;
				survivalData.GamesTillWin = 0;
				survivalData.isDirty = true;
			}
			else {
				Debug.LogError("Could not fix survival wins.");
			}
			
			var firstChapter = Current.GetChapterData(GameID.Robots, 1, 1);
			if (firstChapter != null) {
				firstChapter.Wins = 1;
				firstChapter.isDirty = true;
			}
			Save();
			OnChange();
		}
		catch (Exception e) {
			Debug.LogException(e);
		}
	}
	
	/// <summary>
	/// Marks the board as seen, saves and notifies listeners.
	/// </summary>
	public static void MainBoardSeen() {
		BoardShown = true;
		Save();
		OnChange();
	}
	
	public static void DemoUser() {
		BoardShown = true;
		Current.IsDemo = true;
		Save();
		OnChange();
	}
	
	/// <summary>
	/// Acts only for a Facebook user with a non-null picture: it writes the picture as pic.png
	/// under persistentDataPath, keeps it in memory, saves and notifies.
	/// </summary>
	public static void FBData(Texture2D picture) {
		if(picture != null && Current != null && Current.IsFB) {
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "pic.png"), picture.EncodeToPNG());
			Current.Picture = picture;
			Save();
			OnChange();
		}
	}
	
	private static int daysPassed2(DateTime from, DateTime to) {
		var to2 = to.AddHours(-to.Hour + 2);//add two hours in agreation to UTC
		var from2 = from.AddHours(-from.Hour + 1);//one hour in agreation to UTC
		
		var diff = to2.Subtract(from2);
		
		return (int)diff.TotalDays;
	}
	
	/// <summary>
	/// Compares UTC calendar fields in order: a later year gives 100, else a later month gives 10,
	/// else a later day gives 1, else 0. For example Jan 31 → Feb 1 gives 10, and 09:00 → 23:00 on
	/// the same day gives 0.
	/// </summary>
	private static int daysPassed(DateTime from, DateTime to) {
		from = from.ToUniversalTime();
		to = to.ToUniversalTime();
		
		if(to.Year > from.Year) {
			return 100;
		}
		else if(to.Month > from.Month) {
			return 10;
		}
		else if(to.Day > from.Day) {
			return 1;
		}
		return 0;		
	}
	
	/// <summary>
	/// Any positive result counts one more active day, whatever its size, and sends the new total
	/// as a stat. The stamp is refreshed on every save, so each new calendar day is counted once.
	/// </summary>
	private void updateDays() {
		int diff = daysPassed(UpdateDateTime, DateTime.Now);
		UpdateDateTime = DateTime.Now;
		if(diff > 0) {
			ActiveDays++;
			GAW.NewEvent("Stats:ActiveDays", ActiveDays);
		}
	}
	
	public static void GetNow() {
		GAW.NewEvent("Event:Get Now");
		Application.OpenURL("https://torderio.example/");
	}
	
	/// <summary>
	/// Expects the chapter to exist. The score for the given difficulty is truncated and clamped to
	/// 0–3.
	/// </summary>
	public int GetStars(int stage, int chapter, GameManager.Difficulty difficulty) {
		var data = GetChapterData(GameID.Robots, stage, chapter);
		return Mathf.Clamp((int)data.GetScore(difficulty), 0, 3);
	}
	
	/// <summary>
	/// Self-check for daysPassed: it steps a UTC time forward by up to an hour 100000 times and
	/// logs each step where a positive result disagrees with the day changing. It also checks a
	/// 23-hour gap.
	/// </summary>
	private static void TestDaysPassed() {
		DateTime now = DateTime.Now.ToUniversalTime();
		for(int i=0; i<100000; i++) {
			DateTime newTime = now.AddHours(UnityEngine.Random.value*1);
			int diff = daysPassed(now, newTime);
			if(diff > 0) {
				if(newTime.Day == now.Day) {
					DebugEx.Log(new object[]{"Wrong Day Diff", newTime, now});
				}
			}
			else {
				if(newTime.Day != now.Day) {
					DebugEx.Log(new object[]{"Wrong Day Diff 2", newTime, now});
				}
			}
			now = newTime;
		}
		if(daysPassed(DateTime.Now, DateTime.Now.AddHours(23)) != 1) {
			DebugEx.Log(new object[]{"Wrong Day Diff 3"});
		}
	}
	
	/// <summary>
	/// Deletes the saved user and flushes immediately, then drops the cached user and notifies
	/// listeners. Facebook and notification logout and mode reset follow, and failures there are
	/// only logged.
	/// </summary>
	public static void Logout() {
		PlayerPrefs.DeleteKey("Torderio");
		PlayerPrefs.Save();//save immediately!
		current = null;
		OnChange.SafeCall();
		OnLogout.SafeCall();

		try {
			if (FBManager.IsLoggedIn) {
				FBManager.Logout();
			}
			
			NotificationManager.Logout();
			GameModeManager.Init();
		}
		catch (Exception e) {
			DebugEx.LogError(new object[]{"Exception Logout", e});
		}
	}
	
	/// <summary>
	/// Builds the current user from a server response's "user" object. The country ISO is optional,
	/// and a null active_days becomes 1. Each entry in user_levels then fills the matching chapter;
	/// unknown chapters are logged and skipped.
	/// </summary>
	public static void Login(Dictionary<string, object> json, bool isFB) {
		var dict = json["user"] as Dictionary<string,object>;
		
		var country = dict["country"] as Dictionary<string, object>;
		string iso = string.Empty;
		if(country != null && country.ContainsKey("iso")) {
			iso = country["iso"] as string;
		}
		var difficulty = float.Parse((dict["difficulty"]).ToString());
		current = new User(dict["id"].ToString(), dict["token"].ToString(), dict["first_name"] as string, 
			dict["last_name"] as string, dict["nickname"] as string, dict["email"] as string, (bool)dict["is_new_user"], 
			dict["gender"] as string, iso, DateTime.Parse(dict["updated_at"].ToString()),
			DateTime.Parse(dict["created_at"].ToString()),
			(dict["active_days"] == null) ? 1 : (int)(long)dict["active_days"], isFB, (int)(long)dict["gems"], (bool)dict["is_demo"], true);
		
		var levelsArr = dict["user_levels"] as List<object>;
		foreach(Dictionary<string,object> levelDict in levelsArr) {
			int gameId = (int)(long)levelDict["game_id"];
			int stage = (int)(long)levelDict["stage_id"];
			int chapter = (int)(long)levelDict["chapter_id"];
			ChapterData data = current.GetChapterData((GameID)gameId, stage, chapter);
			if(data == null) {
				DebugEx.LogError(new object[]{"Chapter Data not found", gameId, stage, chapter});
				continue;
			}
			data.Wins = (int)(long)levelDict["wins"];
			data.Loses = (int)(long)levelDict["loses"];
			data.GamesTillWin = (int)(long)levelDict["games_till_win"]; 
			data.difficulty = (float)Convert.ToDouble(levelDict["difficulty"]);
			data.duration = double.Parse(levelDict["duration"] as string);
			data.SetScoreRaw(double.Parse(levelDict["max_score"] as string));
			// The timestamps are applied only when sent as strings, so a null from the server
			// keeps the chapter's existing value.
			if(levelDict["max_score_timestamp"] is string) {
				data.maxScoreTimestamp = DateTime.Parse(levelDict["max_score_timestamp"] as string);
			}
			if(levelDict["updated_at"] is string) {
				data.updated_at = DateTime.Parse(levelDict["updated_at"] as string);
			}
		}
		
		current.LoadProfilePicture();
		
		// Stores locally only, with no upload, before firing OnLogin and then OnChange.
		Save();
		OnLogin.SafeCall();
		OnChange.SafeCall();
	}
	
	/// <summary>
	/// Refreshes active days before serializing so the stored stamp and count are current. The
	/// nickname pref is kept only for non-Facebook users. It then stores versions and flushes
	/// PlayerPrefs.
	/// </summary>
	public void SaveData() {
		updateDays();
		string json = JSONFromUser(this);
		PrefSec.SetString("Torderio", json);
		PrefSec.SetInt("BoardShown", BoardShown ? 1 : 0);
		if(!IsFB) {
			PrefSec.SetString("Nickname", Nickname);
		}
		else {
			PrefSec.SetString("Nickname", string.Empty);
		}
		SaveVersion();
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Linear search; the first game with a matching id wins and null means none. The stage and
	/// chapter lookups chain on this the same way.
	/// </summary>
	public GameData GetGameData(GameID gameID) {
		foreach(GameData gameData in gamesData) {
			if(gameData.GameId == gameID) {
				return gameData;
			}
		}
		return null;
	}
	
	public StageData GetStageData(GameID gameID, int stageId) {
		GameData gameData = GetGameData(gameID);
		if(gameData != null) {
			foreach(StageData data in gameData.stages) {
				if(data.StageId == stageId) {
					return data;
				}
			}
		}
		return null;
	}
	
	public ChapterData GetChapterData(GameID gameID, int stageId, int chapterId) {
		StageData stageData = GetStageData(gameID, stageId);
		if(stageData != null) {
			foreach(ChapterData data in stageData.chapters) {
				if(data.ChapterId == chapterId) {
					return data;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Survival progress lives in the single chapter of stage -2, and arcade progress in stage -3.
	/// Both return null if that stage is missing or empty.
	/// </summary>
	public ChapterData GetSurvivalChapter() {
		StageData stageData = GetStageData(GameID.Robots, -2);
		if(stageData != null && stageData.chapters.Count > 0) {
			return stageData.chapters[0];
		}		
		return null;
	}
	
	public ChapterData GetArcadeChapter() {
		StageData stageData = GetStageData(GameID.Robots, -3);
		if(stageData != null && stageData.chapters.Count > 0) {
			return stageData.chapters[0];
		}		
		return null;
	}
	
	/// <summary>
	/// The arcade score at the game manager's current difficulty, truncated to int, or 0 when there
	/// is no arcade chapter.
	/// </summary>
	public int ArcadeScore {
		get {
			var chapter = GetArcadeChapter();
			if (chapter != null) {
				return (int)chapter.GetScore(GameManager.Instance.difficulty);
			}
			return 0;
		}
	}
	
	public ArcadeRanks.ArcadeRank GetArcadeRank() {
		return ArcadeRanks.GetRank(ArcadeScore);		
	}
	
	/// <summary>
	/// Only stages with id 1 or more count. Returns the first chapter with no wins, in stage then
	/// chapter order, or the last regular chapter when all are won. Returns null when there are
	/// none. For example, with stage 1 chapters 1–3 won and chapter 4 unwon, it returns stage 1
	/// chapter 4.
	/// </summary>
	public ChapterData GetMaxChapter(GameID gameID) {
		ChapterData maxChapter = null;
		GameData theGame = GetGameData(gameID);
		for(int i=0; i<theGame.stages.Count; i++) {
			StageData stage = theGame.stages[i];
			if(stage.StageId < 1) {
				continue;
			}
			for(int j=0; j<stage.chapters.Count; j++) {
				ChapterData chapter = stage.chapters[j];
				if(chapter.Wins == 0) {
					return chapter;
				}
				maxChapter = chapter;
			}
		}
		return maxChapter;
	}
	
	/// <summary>
	/// Stage and Chapter report the progress point from GetMaxChapter and expect it to be non-null.
	/// </summary>
	public int Stage {
		get {
			ChapterData maxChapter = GetMaxChapter(GameID.Robots);
			return maxChapter.StageId;
		}
	}
	
	public int Chapter {
		get {
			ChapterData maxChapter = GetMaxChapter(GameID.Robots);
			return maxChapter.ChapterId;
		}
	}
	
	/// <summary>
	/// GamesTillWin is recorded by UpdateEndLevel while the chapter has no wins. For example, two
	/// losses then a win store 3 on the third game and leave Wins + Loses = 3, which matches.
	/// </summary>
	public bool IsFirstWin(GameID gameID, int stageId, int chapterId) {
		ChapterData data = GetChapterData(gameID, stageId, chapterId);
		if(data != null) {
			return data.Wins + data.Loses == data.GamesTillWin;
		}
		return false;
	}

	/// <summary>
	/// True once the chapter has at least one win or loss.
	/// </summary>
	public bool DidPlayChapter(GameID gameID, int stageId, int chapterId) {
		ChapterData data = GetChapterData(gameID, stageId, chapterId);
		if(data != null) {
			return data.Wins + data.Loses != 0;
		}
		return false;
	}
	
	public static int GetLastBoardID() {
		return PrefSec.GetInt("BoardID");
	}
	
	/// <summary>
	/// The server event always goes out, with games-till-win filled only for a win when the Robots
	/// chapter now has exactly one win. A separate StageComplete analytics event carries the
	/// summary.
	/// </summary>
	public void EventEndLevel(GameID gameId, int stageId, int chapterId, bool win, bool did_revive, int gems, double score, float duration) {
		string eventName = "WIN";
		int gamesTillWin = 0;
		if(!win) {
			eventName = "LOSE";
		}
		else {
			var chapterData = Current.GetChapterData(GameID.Robots, stageId, chapterId);
			if(chapterData != null) {
				if(chapterData.Wins == 1) {
					gamesTillWin = chapterData.GamesTillWin;
				}
			}
		}
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent(eventName, stageId,chapterId,did_revive, gems, score, GetLastBoardID(), version.ToString(), (int)GameManager.Instance.difficulty, duration, gamesTillWin));
		
		string eventType = "StageComplete";
		
		var dict = new Dictionary<string, object>();
		dict.Add("Win", win);
		dict.Add("Stage", stageId);
		dict.Add("Chapter", chapterId);
		dict.Add("Duration", duration);
		dict.Add("Gems", gems);
		dict.Add("Revive", did_revive);
		Analytics.CustomEvent(eventType, dict);
	}
	
	public void EventIAP(string productID) {
		if(ServerAPI.Instance == null) {
			Debug.LogError("ServerApi is null");
			return;
		}
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent("IAP_FULLGAME",0,0,false,Current.Gems,0.0, GetLastBoardID(), version.ToString(), (int)GameManager.Instance.difficulty,0f,0));
	}
	
	public void EventLogin() {
		// The store purchase state is sent as 1 or 0 in the score slot.
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent("LOGIN",0,0,false,Current.Gems,Current.IAPFull() ? 1: 0, GetLastBoardID(), version.ToString(), (int)GameManager.Instance.difficulty,0f,0));
	}
	
	public void EventLogout() {
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent("LOGOUT",0,0,false,Current.Gems,0.0, GetLastBoardID(), version.ToString(), (int)GameManager.Instance.difficulty,0f,0));
	}
	
	/// <summary>
	/// Reads Stage and Chapter, so the progress tree must contain at least one regular chapter.
	/// </summary>
	public void EventEnterGame() {
		string eventName = "AppEnter";
		
		var dict = new Dictionary<string, object>();
		dict.Add("Full", HaveFullGame());
		dict.Add("Stage", Stage);
		dict.Add("Chapter", Chapter);
		dict.Add("Facebook", IsFB);
		dict.Add("Gems", Gems);
		Analytics.CustomEvent(eventName, dict);
		
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent("ENTER",0,0,false,Current.Gems,Current.HaveFullGame() ? 1: 0, GetLastBoardID(), version.ToString(), (int)GameManager.Instance.difficulty,0f, 0));
	}
	
	public void EventActivation() {
		Analytics.CustomEvent("Activation", null);
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent("ACTIVE",0,0,false,Current.Gems,0.0,GetLastBoardID(), version.ToString(), (int)GameManager.Instance.difficulty,0f, 0));
	}
	
	/// <summary>
	/// Kill amounts of 25, 50 and 100 map to difficulty 1, 2 and 3 and to the names First, Second
	/// and Third. Any other amount sends 0 and First.
	/// </summary>
	public void EventMultiplayerStart(int count, int killAmount) {
		int diffulcty = 0;
		string modeName = "First";
		switch(killAmount) {
		case 25:
			diffulcty = 1;
			modeName = "First";
			break;
		case 50:
			diffulcty = 2;
			modeName = "Second";
			break;
		case 100:
			diffulcty = 3;
			modeName = "Third";
			break;
		}
		
		string eventType = "MultiplayerStarted";
		
		var dict = new Dictionary<string, object>();
		dict.Add("playersCount", count.ToString());
		dict.Add("difficulty", modeName);
		Analytics.CustomEvent(eventType, dict);
		
		ServerAPI.Instance.StartCoroutine(TorderioServerAPI.AddEvent("MultiplayerStart",-5,count,false,Current.Gems,0.0,GetLastBoardID(), version.ToString(), diffulcty,0f, 0));
	}
	
	/// <summary>
	/// Gives a score of 3 on every difficulty and at least one win, then marks the chapter dirty
	/// and stamps it.
	/// </summary>
	private void openTutorial(ChapterData chapter) {
		chapter.SetScore(3, GameManager.Difficulty.Easy);
		chapter.SetScore(3, GameManager.Difficulty.Medium);
		chapter.SetScore(3, GameManager.Difficulty.Hard);
		if(chapter.Wins <= 0) {
			chapter.Wins = 1;
		}
		chapter.isDirty = true;
		chapter.updated_at = DateTime.Now;
	}
	
	/// <summary>
	/// Ignored for id "-1". Expects the chapter to exist. Updates counters and accumulated
	/// duration, records score and optional difficulty, stamps the chapter dirty, then saves with a
	/// server upload.
	/// </summary>
	public void UpdateEndLevel(GameID gameId, int stageId, int chapterId, bool win, double duration, double score, float newDiffculty = -1) {
		if(UserID == "-1") {
			return;
		}
		Debug.Log("Finish Stage - Game "+gameId+" Stage "+stageId+" Chapter "+chapterId);
		var chapterData = GetChapterData(gameId, stageId, chapterId);
		// Runs before the win or loss is counted, so it stores the number of games up to and
		// including the current one while the chapter is still unwon.
		if(chapterData.Wins == 0) {
			chapterData.GamesTillWin = (chapterData.Loses + 1);
		}
		if(win) {
			chapterData.Wins++;
		}
		else {
			chapterData.Loses++;
		}
		chapterData.duration += duration;
		// Winning stage 1 chapter 1 or demo chapter -4/1 unlocks both of them through
		// openTutorial, and the played score is not stored.
		if(win && ((stageId == 1 && chapterId == 1) || (stageId == -4 && chapterId == 1))) {
			openTutorial(GetChapterData(gameId, 1, 1));
			openTutorial(GetChapterData(gameId, -4, 1));
		}
		else {
			chapterData.SetScore(score, GameManager.Instance.difficulty);
		}
		
		// -1 means keep the chapter's current difficulty.
		if(newDiffculty != -1) {
			chapterData.difficulty = newDiffculty;
		}
		chapterData.updated_at = DateTime.Now;
		chapterData.isDirty = true;
		
		Save(true);
	}
	
	[Obsolete]
	private void CalculateUserDiffculties(bool won) {
	}
	
	/// <summary>
	/// Replaces any existing progress with a fresh tree holding only the Robots game.
	/// </summary>
	public void CreateAndResetGameData() {
		var datas = new List<GameData>();
		
		var robotsData = new GameData(GameID.Robots);
		BuildGameData(robotsData, StagesDataManager.Instance.Robots.Stages, StagesDataManager.Instance.Robots.DemoStage);
		
		datas.Add(robotsData);
		
		gamesData = datas;
	}
	
	/// <summary>
	/// Numbers regular stages 1, 2, … in array order, each with as many chapters as it has chapter
	/// names. For example, 4 and 5 names give stage 1 with chapters 1–4 and stage 2 with chapters
	/// 1–5.
	/// </summary>
	public void BuildGameData(GameData game, StageData[] stages, StageData demo) {
		int stage = 1;
		foreach(StageData stageData in stages) {
			var data = new StageData(game.GameId, stage);
			for(int chapter = 1; chapter <= stageData.ChaptersNames.Length; chapter++) {
				var chapterData = new ChapterData(game.GameId, stage, chapter);
				data.chapters.Add(chapterData);
			}
			game.stages.Add(data);
			stage++;
		}

		// Adds single-chapter stages -2, -5, -6 and -3. Negative ids are skipped by GetMaxChapter
		// and reached by direct lookup.
		var survivalData = new StageData(game.GameId, -2);
		var survivalChapter = new ChapterData(game.GameId, -2, 1);
		survivalData.chapters.Add(survivalChapter);
		game.stages.Add(survivalData);

		var arcade1p = new StageData(game.GameId, -5);
		var arcade1pChp = new ChapterData(game.GameId, -5, 1);
		arcade1p.chapters.Add(arcade1pChp);
		game.stages.Add(arcade1p);

		var arcade2p = new StageData(game.GameId, -6);
		var arcade2pChp = new ChapterData(game.GameId, -6, 1);
		arcade2p.chapters.Add(arcade2pChp);
		game.stages.Add(arcade2p);

		var arcade = new StageData(game.GameId, -3);
		var arcadeChapter = new ChapterData(game.GameId, -3, 1);
		arcade.chapters.Add(arcadeChapter);
		game.stages.Add(arcade);
		
		// Stage -4 takes its chapter count from the demo stage's chapter names.
		var demoData = new StageData(game.GameId, -4);
		for(int chapter = 1; chapter <= demo.ChaptersNames.Length; chapter++) {
			var chapterData = new ChapterData(game.GameId, -4, chapter);
			demoData.chapters.Add(chapterData);
		}
		game.stages.Add(demoData);
	}
}
