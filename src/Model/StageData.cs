/*
 * Serializable per-stage settings: display and availability flags, chapter name lists for each
 * platform that GetChapterName turns into resource paths under "Stages/", and a runtime list of
 * ChapterData that GetChapter searches by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class StageData
{
	[HideInInspector]
	public int StageId;

	[HideInInspector]
	public GameID GameId;

	public string Name;

	[HideInInspector]
	public int Number;

	public bool AvailableInDemo;

	public string ThumbnailResource;

	public bool ComingSoon;

	public int Expansion;

	[FormerlySerializedAs("Chapters")]
	public string[] ChaptersNames;

	[FormerlySerializedAs("ChaptersNames")]
	public string[] ChaptersVRNames;

	public string[] ChaptersBasicNames;

	[HideInInspector]
	public List<ChapterData> chapters = new List<ChapterData>();

	public StageData(GameID gameId, int stageId)
	{
		this.StageId = stageId;
		this.GameId = gameId;
	}

	/// <summary>
	/// Chapter ids are 1-based. VR with glasses reads ChaptersVRNames, other VR reads
	/// ChaptersBasicNames, and everything else reads ChaptersNames; if the chosen list is too
	/// short, ChaptersNames is used instead. Example: chapterId 3 with a two-entry VR list gives
	/// index 2, so ChaptersNames[2] is read.
	/// </summary>
	public string GetChapterName(int chapterId)
	{
		int num = chapterId - 1;
		string[] array = this.ChaptersNames;
		if (GameManager.isVR)
		{
			if (GameManager.isGlasses)
			{
				array = this.ChaptersVRNames;
			}
			else
			{
				array = this.ChaptersBasicNames;
			}
		}
		string result;
		if (array.Length > num)
		{
			result = "Stages/" + array[num];
		}
		else
		{
			result = "Stages/" + this.ChaptersNames[num];
		}
		return result;
	}

	/// <summary>
	/// Linear search that returns the first chapter with a matching id, or null when none matches.
	/// </summary>
	public ChapterData GetChapter(int chapterId)
	{
		foreach (ChapterData chapterData in this.chapters)
		{
			if (chapterData.ChapterId == chapterId)
			{
				return chapterData;
			}
		}
		return null;
	}
}
