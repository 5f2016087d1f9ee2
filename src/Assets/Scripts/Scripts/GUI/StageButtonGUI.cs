using System.Collections.Generic;
using UnityEngine;

// A stage card in the stage carousel (StagesGUI): its thumbnail texture, and one chapter button per
// chapter of the stage in its grid, each registered with StagesGUI for key navigation.
// container is the part StagesGUI slides sideways; UpdateButton refreshes the chapters' lock state.
public class StageButtonGUI : MonoBehaviour
{
	public int stage;
	public int expansion;
	public bool comingSoon;
	public UITexture texture;
	public Transform container;
	public UIGrid chaptersGrid;
	public ChapterButtonGUI chapterPrefab;
	public GameObject comingSoonMark;
	public List<ChapterButtonGUI> chapters = new List<ChapterButtonGUI>();

	public void Load(StagesGUI owner)
	{
		int count = StagesData.Stage(stage).ChaptersNames.Length;
		for (int c = 1; c <= count; c++)
		{
			ChapterButtonGUI button = NGUITools.AddChild(chaptersGrid.gameObject, chapterPrefab.gameObject).GetComponent<ChapterButtonGUI>();
			button.Load(stage, c);
			chapters.Add(button);
			owner.OnChapterCreate(button.gameObject);
		}
		chaptersGrid.Reposition();
		UpdateButton();
	}

	public void UpdateButton()
	{
		if (comingSoonMark)
		{
			comingSoonMark.SetActive(comingSoon);
		}
		foreach (ChapterButtonGUI chapter in chapters)
		{
			chapter.UpdateStatus();
		}
	}
}
