/*
 * Chapter list window: LoadChapters instantiates one button per chapter name of a stage under the
 * grid, numbering chapters from 1. The window also scrolls the list and returns to the main menu.
 */
using UnityEngine;

public class ChaptersGUI : InOutWindowGUI
{
	public UIScrollView stagesScroll;
	public ChapterButtonGUI stageButtonPrefab;
	public Transform GridParent;
	
	public void LoadChapters(int stage)
	{
		int c = 1;
		foreach (string name in StagesData.Stage(stage).ChaptersNames)
		{
			ChapterButtonGUI item = Instantiate(stageButtonPrefab) as ChapterButtonGUI;
			item.gameObject.SetActive(true);
			// This sets the stage name; UpdateStatus later overwrites it with the chapter number
			// for open chapters.
			item.label.text = StagesData.Stage(stage).Name;
			item.stage = stage;
			
			item.chapter = c++;
			item.transform.parent = GridParent.transform;
			item.transform.localScale = stageButtonPrefab.transform.localScale;
		}
	}
	
	public override void Open (WindowGUI origin, bool returnToOrigin)
	{
		if (origin == null || !returnToOrigin)
		{
			GUIManager.Instance.ShowTop();
		}
		
		base.Open(origin, returnToOrigin);
		
		Show();
	}
	
	public void Back ()
	{
		Close();
		
		// The menu is shown only after the SwitchTime delay that follows Close.
		this.GlobalDelayAction(SwitchTime, () =>
		{
			GUIManager.Instance.ShowMenu(null, false);
		});
	}

	public void ScrollLeft()
	{
		stagesScroll.Scroll(-2.5f);
	}

	public void ScrollRight()
	{
		stagesScroll.Scroll(2.5f);
	}
}
