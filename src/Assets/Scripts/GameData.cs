/*
 * Holds one game's stages and finds a stage, or a chapter inside it, by linear search; the first
 * match wins and null means none was found.
 */
using System.Collections.Generic;

public class GameData
{

	public GameID GameId;
	public List<StageData> stages = new List<StageData>();

	public GameData(GameID gameId)
	{
		GameId = gameId;
	}

	public ChapterData GetChapter(int stageId, int chapterId)
	{
		StageData stage = GetStage(stageId);
		if (stage != null)
		{
			foreach (var chapter in stage.chapters)
			{
				if (chapter.ChapterId == chapterId)
				{
					return chapter;
				}
			}
		}
		return null;
	}

	public StageData GetStage(int stageId)
	{
		foreach (StageData stage in stages)
		{
			if (stage.StageId == stageId) return stage;
		}
		return null;
	}

}
