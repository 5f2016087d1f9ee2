/*
 * Holds one game's stage list and demo stage, and numbers them on Awake. Its static lookups go
 * through StagesDataManager to the data set for the selected game. They map stage numbers to
 * resource paths, prefabs and a running chapter count, and the arcade, survival and multiplayer
 * modes get fixed paths.
 */
using UnityEngine;

public class StagesData : MonoBehaviour {
	public StageData DemoStage ;
	public StageData[] Stages;
	
	static StagesData Instance
	{
		get {
			return StagesDataManager.Instance.current;
		}
	}

	public void Awake()
	{
		// Stages are numbered from 1 in array order. Stage() relies on this by indexing with stage
		// - 1.
		for (int i = 0; i < Stages.Length; i++) {
			Stages[i].Number = i + 1;
			Stages[i].StageId = Stages[i].Number;
		}

		// The demo uses -4, which Stage() checks for before indexing.
		DemoStage.Number = -4;
		DemoStage.StageId = DemoStage.Number;

		if (Application.isEditor) {
			ShowStages();
		}
	}

	public void ShowStages()
	{
	}

	public static StageData Stage(int stage){
		if (stage == -4) {
			return Instance.DemoStage;
		}
		return Instance.Stages[stage-1];
	}

	public static bool IsExpansion(int stage){
		return false;
	
	}

	public static StageData[] All(){
		return Instance.Stages;
	}

	public static StageData Demo(){
		return Instance.DemoStage;
	}
	
	public static bool Bigger(int stage, int chapter, int stage2, int chapter2){
		// Compares the stage first and the chapter only on a tie. So (2,1) is bigger than (1,5),
		// and equal pairs are not bigger.
		if (stage > stage2) {
			return true;
		}else if(stage == stage2){
			return chapter > chapter2;
		}
		return false;
	}

	public static int GetLastChapter(int stage){
		return Stage(stage).ChaptersNames.Length;
	}

	public static int StageChapterNumber(int stage, int chapter){
		StageIdEnum stageId = (StageIdEnum)stage;
		if (stageId == StageIdEnum.STAGE_ARCADE || stageId == StageIdEnum.STAGE_SURVIVAL || stageId == StageIdEnum.STAGE_MULTIPLAYER || stageId == StageIdEnum.STAGE_MULTIPLAYER_COOP) {
			return stage;
		}
		if (stageId == StageIdEnum.STAGE_DEMO) {
			return chapter;
		}
		// Adds up the chapter counts of earlier stages. With stages of 3 and 4 chapters, stage 2
		// chapter 2 gives 3 + 2 = 5.
		int chapters = 0;
		foreach (var s in Instance.Stages) {
			if (s.Number == stage) {
				return chapters + chapter;
			}
			chapters += s.ChaptersNames.Length;
		}
		if (stage == Instance.Stages.Length) {
			return chapters;
		}
		// Any other stage number throws.
		throw new System.Exception("Stage does not exists");
	}

	public static string ResourcePath(int stage, int chapter){
		StageIdEnum stageId = (StageIdEnum)stage;
		if (stageId == StageIdEnum.STAGE_ARCADE) {
			return Arcade ();
		}
		if (stageId == StageIdEnum.STAGE_SURVIVAL) {
			return Survival ();
		}
		if (stageId == StageIdEnum.STAGE_MULTIPLAYER) {
			return Multiplayer ();
		}
		if (stageId == StageIdEnum.STAGE_MULTIPLAYER_COOP) {
			return MultiplayerCoop ();
		}

		return ChapterResource (stage, chapter);
	}

	public static ResourceRequest PrefabAsync(int stage, int chapter){
		return Resources.LoadAsync<Stage>(ResourcePath(stage, chapter)) ;
	}

	public static Stage Prefab(int stage, int chapter){
		string resourcePath = ResourcePath(stage,chapter);

		Stage prefab = Resources.Load(ResourcePath(stage, chapter), typeof(Stage)) as Stage;
		// Sets the numbers on the loaded prefab asset itself, so they stay until the next call
		// changes them.
		prefab.StageNumber = stage;
		prefab.ChapterNumber = chapter;
		return prefab;
	}

	public static string ChapterResource(int stage, int chapter){
		return Stage(stage).GetChapterName(chapter);
	}

	public static string Arcade(){
		return "Stages/VR";
	}

	public static string Survival(){
		// The survival path depends on the current game mode, not on the selected game.
		if (GameModeManager.Mode == GameModeManager.GameMode.VR) {
			return "Stages/SurvivalVR";
		}else{
			return "Stages/Survival";
		}
	}
	public static string Multiplayer(){
		return "Stages/Multiplayer";
	}

	public static string MultiplayerCoop(){
		return "Stages/MultiplayerCoop";
	}
}
