/*
 * Builds a horizontal carousel of stage buttons inside a scroll view, sized by each stage's
 * thumbnail aspect ratio. On the first Open, loadAsync loads every thumbnail asynchronously and
 * then lays out the demo stage followed by all stages from left to right. Load is a synchronous
 * variant that skips the demo button. Each frame, Update scales, fades and offsets each button by
 * its distance from the panel center, and keeps only the closest button and its neighbours active.
 * OnActive scrolls to the chosen stage and hooks UICenterOnChild, whose onCenter callback updates
 * the arrow buttons; ScrollLeft and ScrollRight step through the list with GetPrev and GetNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ArabicSupport;
public class StagesGUI : InOutWindowGUI
{
	/// <summary>
	/// Button to center on, chosen by Load from the user's current stage.
	/// </summary>
	GameObject center;
	Vector3 localPanelCenter;
	public UIScrollView stagesScroll;
	public StageButtonGUI stageButtonPrefab;
	public Transform GridParent;
	public UIWidget leftArrow,rightArrow;

	/// <summary>
	/// Buttons in left-to-right layout order; GetNext, GetPrev, onCenter and the activation loop in
	/// Update all depend on list order matching on-screen order.
	/// </summary>
	List<StageButtonGUI> stagesButtons = new List<StageButtonGUI>();
	List<Vector3> originalPositions = new List<Vector3>();
	StageButtonGUI demoButton;
	/// <summary>
	/// Set by the first Load or loadAsync so later calls return at once and Open skips reloading.
	/// </summary>
	bool loaded=false;
	UICenterOnChild _uiCenter;
	/// <summary>
	/// Navigation node of the most recently created chapter; each new chapter is chained after it.
	/// </summary>
	UIKeyNavigation lastChapter=null;
	/// <summary>
	/// Set by StagesGUI_WaitForPrize and cleared by UpdateStages; when set, OnActive delays
	/// recentering instead of advancing to the next stage.
	/// </summary>
	bool wait=false;
	
	public void StagesGUI_WaitForPrize(){
		wait=true;
	}
	/// <summary>
	/// Chains chapters for key navigation in creation order: for A then B, A.onRight is B and
	/// B.onLeft is A. The first chapter becomes all four targets of this window's own
	/// UIKeyNavigation.
	/// </summary>
	public void OnChapterCreate(GameObject g){
		UIKeyNavigation key=g.AddComponent<UIKeyNavigation>();
		key.onClick=g;
		if(lastChapter!=null)
		{
			key.onLeft=lastChapter.onClick;
			lastChapter.onRight=key.onClick;
		}
		else
		{
			UIKeyNavigation key2=GetComponent<UIKeyNavigation>();
			key2.onLeft=key.onClick;
			key2.onRight=key.onClick;
			key2.onUp=key.onClick;
			key2.onDown=key.onClick;
		}
		lastChapter=key;
	}
	public override void Show ()
	{
		base.Show ();
		UpdateStages();
	}
	
	public static bool SawBoardOrTeaser(){
		return User.BoardShown || GameManager.SawTeaser();
	}
	/// <summary>
	/// The demo stage is always shown until the board or teaser has been seen. After that, or in
	/// VR, it is shown only when the game runs as a demo.
	/// </summary>
	public static bool ShowDemo(){
		if((GameManager.isVR||SawBoardOrTeaser())){
			return GameManager.Instance.Demo;
		}
		return true;
	}
	public void UpdateStages(){
		wait=false;
		if(demoButton)
		{
			// Showing the demo puts its button back at list index 0 and grid sibling 0. Hiding it
			// deactivates the button and moves it out of the grid, so layout and scrolling no
			// longer include it.
			if(ShowDemo()){
				if(stagesButtons.Contains(demoButton)==false){
					stagesButtons.Insert(0,demoButton);
					// Setting the parent keeps the world position, so the local position is saved
					// first and restored afterwards.
					Vector3 pos=demoButton.transform.localPosition;
					demoButton.transform.parent=GridParent.transform;
					demoButton.transform.localPosition=pos;
					demoButton.transform.localRotation=Quaternion.identity;
					demoButton.transform.SetSiblingIndex(0);
				}
			}else{
				stagesButtons.Remove(demoButton);
				demoButton.gameObject.SetActive(false);
				Vector3 pos=demoButton.transform.localPosition;
				demoButton.transform.parent=transform.parent;
				demoButton.transform.localPosition=pos;
				demoButton.transform.localRotation=Quaternion.identity;
			}
		}
		foreach( StageButtonGUI b in stagesButtons)
		{
			b.UpdateButton();
		}
	}
	/// <summary>
	/// Thumbnails are scaled to a height of 536 with their width set by aspect ratio. Button
	/// centers are spaced by half of each width plus a 78 gap. For two 1024x512 thumbnails, each
	/// width is 1072, so the centers land at 0 and 536+536+78=1150.
	/// </summary>
	public void Load(){
		if (loaded)
			return;
		loaded=true;
		foreach (StageButtonGUI button in stagesButtons) {
			Destroy(button.gameObject);
		}
		stagesButtons.Clear();
		GameObject prev = null;
		center=null;
		
		stagesScroll.ResetPosition();
		
		UIGrid grid=GridParent.gameObject.GetComponent<UIGrid>();
		int chaptersShown=1;
		float padding=78;
		float panelPadding = 60;
		float height=536;
		Vector3 pos=Vector3.zero;
		var worldCorners = stagesScroll.panel.localCorners;
		localPanelCenter = (worldCorners[2]+worldCorners[0])*0.5f;
		bool first = true;
		foreach(StageData stage in StagesData.All()){
			Texture2D texture = Resources.Load("GUI/"+stage.ThumbnailResource) as Texture2D;
			StageButtonGUI button = NGUITools.AddChild(GridParent.gameObject,stageButtonPrefab.gameObject).GetComponent<StageButtonGUI>();
			
			float width=((float)texture.width/(float)texture.height)*height;
			if(first==false)//incase first then it has no maarneen
				pos+=new Vector3(width/2+padding,0,0);
			
			originalPositions.Add(pos);
			button.transform.localPosition=pos;
			pos+=new Vector3(width/2,0,0);
			
			stagesButtons.Add(button);
			
			button.name = "Stage"+stage.Number;
			
			// When the user's stage is coming soon, or is blocked in the demo, the previous button
			// is centered instead. If that is the first button, center stays null and falls back
			// to the last button.
			if(stage.Number==User.Current.Stage){
				if(stage.ComingSoon || (!stage.AvailableInDemo && GameManager.Instance.Demo))
					center=prev;
				else
					center=button.gameObject;
			}
			
			button.stage=stage.Number;
			button.expansion = stage.Expansion;
			button.comingSoon = stage.ComingSoon;
			button.texture.mainTexture=texture;
			button.texture.width=Mathf.RoundToInt(width);
			button.texture.height=Mathf.RoundToInt(height);
			button.transform.localScale=stageButtonPrefab.transform.localScale;
			
			prev = button.gameObject;
			button.Load(this);
			chaptersShown += stage.ChaptersNames.Length;
			first=false;
		}
		if (center == null)
			center=prev;
	}

	/// <summary>
	/// Performs one layout step for a single stage. pos is passed by ref so that consecutive calls
	/// chain their spacing. The request must already be finished and hold a Texture2D.
	/// </summary>
	public void BuildButton(ref Vector3 pos, StageData stage, ResourceRequest texture, bool first) {
		float padding=78;
		float panelPadding = 60;
		float height=536;
		
		StageButtonGUI button = NGUITools.AddChild(GridParent.gameObject,stageButtonPrefab.gameObject).GetComponent<StageButtonGUI>();
		
		var loadedTexture = texture.asset as Texture2D;
		float width=((float)loadedTexture.width/(float)loadedTexture.height)*height;
		if(first==false)//incase first then it has no maarneen
			pos+=new Vector3(width/2+padding,0,0);
		
		originalPositions.Add(pos);
		button.transform.localPosition=pos;
		pos+=new Vector3(width/2,0,0);
		
		// Stage id -4 marks the demo button that UpdateStages shows or hides.
		if(stage.StageId==-4){
			demoButton=button;
		}
		stagesButtons.Add(button);
		
		button.name = "Stage"+stage.Number;
		
		button.stage=stage.Number;
		button.expansion = stage.Expansion;
		button.comingSoon = stage.ComingSoon;
		button.texture.mainTexture=loadedTexture;
		button.texture.width=Mathf.RoundToInt(width);
		button.texture.height=Mathf.RoundToInt(height);
		button.transform.localScale=stageButtonPrefab.transform.localScale;
		
		button.Load(this);
	}

	/// <summary>
	/// Starts every texture request at once, then polls each until done, yielding one frame per
	/// poll. Buttons are built with one frame yielded between stages, and two more frames pass
	/// before the coroutine ends.
	/// </summary>
	public IEnumerator loadAsync() {
		if(loaded)
			yield break;
		loaded=true;
		foreach (StageButtonGUI button in stagesButtons) {
			Destroy(button.gameObject);
		}
		stagesButtons.Clear();

		GameObject prev = null;
		center=null;
		
		stagesScroll.ResetPosition();
		
		UIGrid grid=GridParent.gameObject.GetComponent<UIGrid>();
		Vector3 pos=Vector3.zero;
		var worldCorners = stagesScroll.panel.localCorners;
		localPanelCenter = (worldCorners[2]+worldCorners[0])*0.5f;
		bool first = true;
		ResourceRequest demoTexture = Resources.LoadAsync<Texture2D>("GUI/"+StagesData.Demo().ThumbnailResource);
		ResourceRequest[] textures = new ResourceRequest[StagesData.All().Length];
		int index = 0;
		foreach(StageData stage in StagesData.All()){
			textures[index++] = Resources.LoadAsync<Texture2D>("GUI/"+stage.ThumbnailResource);
		}
		foreach(var texture in textures){
			while(texture.isDone==false)
				yield return 0;
		}
		while(demoTexture.isDone==false)
			yield return 0;
		int chaptersShown=1;//demo
		index = 0;
		BuildButton(ref pos, StagesData.Demo(), demoTexture, first);
		chaptersShown += StagesData.Demo().ChaptersNames.Length;
		first=false;
		foreach(StageData stage in StagesData.All()){
			BuildButton(ref pos, stage, textures[index++], first);
			chaptersShown += stage.ChaptersNames.Length;
			first=false;
			yield return 0;
		}
		yield return 0;
		yield return 0;
	}

	/// <summary>
	/// Distance is clamped to 0..1. At 0 a button is 1.2 times the prefab scale, fully white and
	/// has no container offset. At 1 or beyond it is 1 times the scale, halved in color (alpha
	/// included) and pushed 100 outward.
	/// </summary>
	void Update(){
		//local center at stagesScroll
		var worldCorners = stagesScroll.panel.worldCorners;
		Vector3 center = (worldCorners[2]+worldCorners[0])*0.5f;
		
		Transform closest = GetClosest();
		
		int index = 0;
		foreach(StageButtonGUI button in stagesButtons){
			// Matching the button's height leaves out vertical offset from the distance.
			center.y = button.transform.position.y;
			float dist= (button.transform.position-center).magnitude;
			float realDist=Mathf.Clamp(Mathf.Abs(dist),0,1)/1f;
			float lerpVal=Mathf.Lerp(1.2f,1f,realDist);
			float realSize = stageButtonPrefab.transform.localScale.x*lerpVal;
			button.transform.localScale=new Vector3(realSize,realSize,realSize);
			
			Vector3 newPos=new Vector3(Mathf.Lerp(0,100,realDist),0,0);
			button.GetComponent<UIWidget>().color=Color.Lerp(Color.white,Color.white/2,realDist);
			// Buttons right of center are pushed right and buttons left of center are pushed left,
			// spreading the side items apart.
			if(button.transform.position.x>center.x)
				button.container.localPosition=newPos;
			else
				button.container.localPosition=-newPos;
			index++;
		}
		// Only the closest button and its immediate neighbours stay active, so at most three are
		// enabled at a time.
		for(int i=0;i<stagesButtons.Count;i++)
		{
			if(stagesButtons[i].transform==closest)
			{
				stagesButtons[i].gameObject.SetActive(true);
			}
			else if(i-1>=0 && stagesButtons[i-1].transform==closest)
			{
				stagesButtons[i].gameObject.SetActive(true);
			}
			else if(i+1<stagesButtons.Count && stagesButtons[i+1].transform==closest)
			{
				stagesButtons[i].gameObject.SetActive(true);
			}
			else
				stagesButtons[i].gameObject.SetActive(false);
		}
		// On glasses, hovering any part of a stage button that is not centered recenters the
		// carousel on it.
		if(UICamera.hoveredObject!=null && GameManager.isGlasses)
		{
			StageButtonGUI dad  = UICamera.hoveredObject.transform.GetComponentInParent<StageButtonGUI>();
			Transform closest1=GetClosest();
			if(dad && closest1!=dad.transform)
				_uiCenter.CenterOn(dad.transform);
		}
		
		
		
	}
	
	/// <summary>
	/// Falls back to the first button when no stage matches; an empty list makes the indexer throw.
	/// </summary>
	public StageButtonGUI GetStageByID(int id){
		foreach(StageButtonGUI button in stagesButtons){
			if(button.stage==id)
				return button;
		}
		return stagesButtons[0];
	}
	public override void OnActive ()
	{
		base.OnActive ();
		stagesScroll.ResetPosition();
		// A stage number below 1 means none was selected, so the user's saved stage and chapter
		// are used.
		int selectedStage=GameManager.Instance.StageNumber;
		int chapter=GameManager.Instance.ChapterNumber;
		if(selectedStage<1)
		{
			selectedStage = User.Current.Stage;
			chapter=User.Current.Chapter;
		}
		if(ShowDemo())
			selectedStage=-4;
		bool won=Grader.Won();
		// After a win on the final chapter of a stage, the view moves to the next stage. For
		// example, chapter 3 of a stage with 3 chapters gives stage+1. With wait set, it instead
		// recenters on the same stage after 2.5 seconds.
		if(won && selectedStage!=-4){
			StageData[] stages = StagesData.All();
			if(stages.Length>selectedStage && chapter>=StagesData.Stage(selectedStage).ChaptersNames.Length)
			{
				if(wait)
				{
					this.DelayAction(2.5f,()=>{_uiCenter.CenterOn(GetStageByID(selectedStage).transform);});
				}
				else
					selectedStage++;
			}
		}
		// Out-of-range stage numbers fall back to the user's stage and then to 0.
		if(selectedStage-1>=stagesButtons.Count)
		{
			selectedStage =User.Current.Stage;
			Debug.LogError("Something bad happend");
			if(selectedStage>=stagesButtons.Count)
			{
				Debug.LogError("Something very bad happend");
				selectedStage = 0;
			}
		}
		// Uses only the horizontal part of the button position, in the scroll's parent space, to
		// shift the scroll view. UICenterOnChild then snaps to the nearest button.
		Vector3 pos=GetStageByID(selectedStage).transform.position;
		pos.y=0;
		pos.z=0;
		pos=stagesScroll.transform.parent.InverseTransformPoint(pos);
		pos.y=0;
		pos.z=0;
		stagesScroll.MoveRelative(-pos);
		
		_uiCenter = GridParent.gameObject.GetComponent<UICenterOnChild>();
		// Removing the handler before adding it keeps repeated activations from registering it
		// twice.
		_uiCenter.onCenter -= onCenter;
		_uiCenter.onCenter += onCenter;
		_uiCenter.CenterOn(GetClosest());
		
		// Requires the selected stage button to have at least one chapter.
		GetComponent<UIKeyNavigation>().onLeft=GetStageByID(selectedStage).chapters[0].gameObject;
		GetComponent<UIKeyNavigation>().onRight=GetStageByID(selectedStage).chapters[0].gameObject;
		GetComponent<UIKeyNavigation>().onUp=GetStageByID(selectedStage).chapters[0].gameObject;
		GetComponent<UIKeyNavigation>().onDown=GetStageByID(selectedStage).chapters[0].gameObject;
		
	}
	/// <summary>
	/// Reads centeredObject rather than the argument. With a single button the first branch wins,
	/// so the right arrow stays enabled.
	/// </summary>
	public void onCenter(GameObject centered)
	{
		if(_uiCenter.centeredObject == stagesButtons[0].gameObject)
		{
			leftArrow.GetComponent<UIButton>().isEnabled = false;
			rightArrow.GetComponent<UIButton>().isEnabled = true;
		}
		else if(_uiCenter.centeredObject == stagesButtons[stagesButtons.Count-1].gameObject)
		{
			rightArrow.GetComponent<UIButton>().isEnabled = false;
			leftArrow.GetComponent<UIButton>().isEnabled = true;
		}
		else
		{
			leftArrow.GetComponent<UIButton>().isEnabled = true;
			rightArrow.GetComponent<UIButton>().isEnabled = true;
		}
	}
	public override void Hide(WindowGUI next)
	{
		base.Hide(next);
	}
	
	public override void Open(WindowGUI origin, bool returnToOrigin)
	{
		// On first open the window stays active but hidden while loadAsync runs, and the base Open
		// happens only once loading has finished.
		if (!loaded) {
			ActiveButHide();
			this.CoroutineAction(loadAsync(), () => {
				base.Open(origin, returnToOrigin);
			});
		}else{
			base.Open(origin, returnToOrigin);
		}
	}
	public void Back(){
		GUIManager.Instance.ShowMenu(this,false);
	}
	public Transform GetClosest(){
		//local center at stagesScroll
		var worldCorners = stagesScroll.panel.worldCorners;
		Vector3 center = (worldCorners[2]+worldCorners[0])*0.5f;
		float lenght= float.MaxValue;
		Transform closestVal=null;
		foreach(StageButtonGUI button in stagesButtons){
			// Squared distance keeps the same ordering without a square root. Ties keep the
			// earlier button, and an empty list returns null.
			float dist= (button.transform.position-center).sqrMagnitude;
			if(lenght>dist)
			{
				lenght=dist;
				closestVal=button.transform;
			}
		}
		return closestVal;
	}
	
	/// <summary>
	/// Returns the closest button itself when it is the last one or is not in the list; GetPrev
	/// mirrors this at the first button.
	/// </summary>
	public Transform GetNext(){
		Transform closest=GetClosest();
		for(int i=1;i<stagesButtons.Count;i++)
		{
			if(closest==stagesButtons[i-1].transform)
			{
				return stagesButtons[i].transform;
			}
		}
		return closest;
	}
	public Transform GetPrev(){
		Transform closest=GetClosest();
		for(int i=stagesButtons.Count-2;i>=0;i--)
		{
			if(closest==stagesButtons[i+1].transform)
			{
				return stagesButtons[i].transform;
			}
		}
		return closest;
	}
	public void ScrollLeft()
	{
		_uiCenter.CenterOn(GetPrev());
	}
	public void ScrollRight()
	{
		_uiCenter.CenterOn(GetNext());
	}
}
