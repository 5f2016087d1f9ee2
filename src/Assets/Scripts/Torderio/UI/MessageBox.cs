/*
 * Shows a single reusable dialog with a title, a message and one to three buttons. Static methods
 * reach it, and all of them act on the one live instance recorded in Awake. Open and OpenYesNo
 * first ask the GUI manager to open the window. They then fill the labels, choose which buttons
 * show, store a one-shot callback and let ButtonsFit arrange the visible buttons. A press may
 * close the window and then hands the callback a Button value. Close and OnDestroy clear the
 * static instance, so every static helper must run while the window is open.
 */
using UnityEngine;

public class MessageBox : InOutWindowGUI
{
	public GameObject ButtonLeft;
	public GameObject ButtonMiddle;
	public GameObject ButtonRight;
	public GameObject SeperatorLeft;
	public GameObject SeperatorRight;
	public GameObject Particle;
	/// <summary>
	/// Several names share a value: Yes, OK and Right are 0, while No, Cancel, Left and Middle are
	/// 1. Callbacks therefore receive 0 for a right press and 1 for a left or middle press.
	/// </summary>
	public enum Button { Yes = 0, No = 1, OK = 0, Cancel = 1, Left = 1, Right = 0, Middle = 1 }

	public UILabel Title = null;
	public UILabel Message = null;
	public UILabel SideText = null;
	public UILabel ButtonMiddleLabel = null;
	public UILabel ButtonLeftLabel   = null;
	public UILabel ButtonRightLabel  = null;
	public UISprite Icon = null;
	public UIWidget Gems = null;
	public UIWidget Border = null;

	/// <summary>
	/// Consumed once by ProcessCallback, which clears it before invoking it.
	/// </summary>
	private System.Action<Button>	pressCallback = null;
	/// <summary>
	/// Reset to true only in Awake, so a CloseAfterPress(false) call carries over to later opens of
	/// the same object.
	/// </summary>
	private bool	close = true;
	/// <summary>
	/// The window every static method acts on; set in Awake and cleared when that window closes or
	/// is destroyed.
	/// </summary>
	private static MessageBox instance = null;
	/// <summary>
	/// Guards the 300-unit border shift so ShowGems and HideGems each apply it at most once in a
	/// row.
	/// </summary>
	private bool showGems = false;
	private int oldMessageWidth;
	/// <summary>
	/// Not captured in Awake like the message width; RestoreWidth uses whatever this field holds.
	/// </summary>
	public int oldTitleWidth;

	public void Awake()
	{
		base.Awake();

		instance = this;
		close = true;

		oldMessageWidth = Message.width;
	}

	/// <summary>
	/// Must follow Open, since instance is null before a window awakes and again after Close.
	/// </summary>
	public static void CloseAfterPress(bool close)
	{
		instance.close = close;
	}

	public override void Close() {
		if (instance == this)
			instance = null;
		
		base.Close();
	}

	public void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Both flags true give Cancel on the left and OK on the right. OK alone gives a single middle
	/// OK. Every other case, including both false, gives a single middle Cancel.
	/// </summary>
	private void open(string title, string message, System.Action<Button> callback = null, bool btnOk = true, bool btnCancel = false)
	{
		if (btnOk && btnCancel)
			open(title, message, null, false, Localization.Get("Messages_CancelBtn"), false, Localization.Get("Messages_OKBtn"), false, false, callback);
		else if (btnOk && !btnCancel)
			open(title, message, Localization.Get("Messages_OKBtn"), false, null, false, null, false, false, callback);
		else
			open(title, message, Localization.Get("Messages_CancelBtn"), false, null, false, null, false, false, callback);
	}

	public void ShowAlert() {
		Icon.gameObject.SetActive(true);
	}

	/// <summary>
	/// OpenWindow must leave instance set before it is filled; the instance is returned so callers
	/// can keep using it.
	/// </summary>
	public static MessageBox Open(string title, string message, System.Action<Button> callback = null, bool btnOk = true, bool btnCancel = false)
	{
		GUIManager.Instance.OpenWindow(GUIManager.Instance.MessageBox, null, false, null);
		instance.open(title, message, callback, btnOk, btnCancel);
		return instance;
	}

	public static MessageBox OpenYesNo(string title, string message, System.Action<Button> callback = null)
	{
		GUIManager.Instance.OpenWindow(GUIManager.Instance.MessageBox, null, false, null);
		instance.open(title, message, null, false, Localization.Get("Messages_NoBtn"), false, Localization.Get("Messages_YesBtn"), false, false, callback);
		return instance;
	}

	public static void ShowParticle() {
		// The particle is parented to the message label and stays inactive until the delay from
		// InTime() has passed.
		var particle = instance.InstantiateChild (instance.Particle, instance.Message.transform, false);
		particle.transform.localPosition = Vector3.zero;
		particle.SetActive (false);
		instance.GlobalDelayAction (instance.InTime (), delegate() {
			particle.SetActive(true);
		});
	}

	public static void ShowSideText(string text) {
		instance.SideText.text = text;
		instance.SideText.gameObject.SetActive (true);
	}

	public static void HideSideText() {
		instance.SideText.gameObject.SetActive (false);
	}

	/// <summary>
	/// Lowering the border's bottom anchor by 300 units makes room for the gem widget. A repeat
	/// call while gems show returns early, so the shift can't stack.
	/// </summary>
	public static void ShowGems(int gems) {
		if (instance.showGems)
			return;
		instance.showGems = true;

		instance.Gems.gameObject.SetActive (true);

		instance.Border.bottomAnchor.absolute -= 300;
	}

	public static void HideGems() {
		if (!instance.showGems)
			return;
		instance.showGems = false;

		instance.Gems.gameObject.SetActive (false);

		instance.Border.bottomAnchor.absolute += 300;
	}

	/// <summary>
	/// Only the message label narrows, but RestoreWidth resets both message and title.
	/// </summary>
	public static void SetSmallWidth(int size = 600) {
		instance.Message.width = size;
	}

	public static void RestoreWidth() {
		instance.Message.width = instance.oldMessageWidth;
		instance.Title.width = instance.oldTitleWidth;
	}

	/// <summary>
	/// Every button is hidden first and then shown only if its text is non-empty, so a null or
	/// empty text keeps that button hidden before ButtonsFit runs.
	/// </summary>
	private void open(string title, string message, string middleBtnText, bool middleBtnGreen, string leftBtnText, bool leftBtnGreen, string rightBtnText, bool rightBtnGreen, bool alert, System.Action<Button> callback)
	{
		pressCallback = callback;
		ChangeTitle (title);
		ChangeText (message);
		HideSideText ();

		ButtonLeft.gameObject.SetActive(false);
		ButtonRight.gameObject.SetActive(false);
		ButtonMiddle.gameObject.SetActive(false);

		if(!string.IsNullOrEmpty(middleBtnText))
		{
			ButtonMiddle.gameObject.SetActive(true);
			ButtonMiddleLabel.text = middleBtnText;
		}

		if(!string.IsNullOrEmpty(leftBtnText))
		{
			ButtonLeft.gameObject.SetActive(true);
			ButtonLeftLabel.text = leftBtnText;
		}

		if(!string.IsNullOrEmpty(rightBtnText))
		{
			ButtonRight.gameObject.SetActive(true);
			ButtonRightLabel.text = rightBtnText;
		}

		ButtonsFit();
	}

	/// <summary>
	/// Two layouts only: a left/right pair when the right button shows, otherwise a lone middle
	/// button. A left button without a right one is hidden by the second branch.
	/// </summary>
	private void ButtonsFit()
	{
		if(ButtonRight.activeSelf)
		{
			ButtonMiddle.SetActive(false);
			SeperatorLeft.SetActive(false);

			var v = new Vector3(0, SeperatorRight.transform.localPosition.y, SeperatorRight.transform.localPosition.z);
			SeperatorRight.transform.localPosition = v;

			// Pulls both buttons inward to 70% of their current x offset, e.g. 200 becomes 140.
			var a = new Vector3(ButtonLeft.transform.localPosition.x * 0.7f, ButtonLeft.transform.localPosition.y, ButtonLeft.transform.localPosition.z);
			ButtonLeft.transform.localPosition = a;
			
			var b = new Vector3(ButtonRight.transform.localPosition.x  * 0.7f, ButtonRight.transform.localPosition.y, ButtonRight.transform.localPosition.z);
			ButtonRight.transform.localPosition = b;

			var buttonLeftWidget = ButtonLeft.GetComponent<UIWidget>();
			var buttonRightWidget  = ButtonRight.GetComponent<UIWidget>();
			
			// Both buttons take 1.5 times the right button's current width, truncated to int, e.g.
			// 200 becomes 300.
			float width = buttonRightWidget.width * 1.5f;
			buttonLeftWidget.width = (int)width;
			buttonRightWidget.width = (int)width;
		}
		else
		{
			ButtonLeft.SetActive(false);
			ButtonRight.SetActive(false);

			SeperatorLeft.SetActive(false);
			SeperatorRight.SetActive(false);

			UIWidget u = ButtonMiddle.GetComponent<UIWidget> ();
			// Widens the lone button to 2.5 times its width, e.g. 160 becomes 400.
			u.width = (int)(u.width * 2.5f);
		}
	}

	public static void ChangeText(string text)
	{
		instance.Message.text = text;
	}

	public static void ChangeTitle(string title)
	{
		instance.Title.text = title;
	}

	/// <summary>
	/// Writes all three labels, visible or not, without re-running ButtonsFit.
	/// </summary>
	public static void ChangeButtonText(string middleBtnText, string leftBtnText, string rightBtnText)
	{
		instance.ButtonMiddleLabel.text = middleBtnText;
		instance.ButtonLeftLabel.text = leftBtnText;
		instance.ButtonRightLabel.text = rightBtnText;
	}

	/// <summary>
	/// Close clears instance, but the callback is read from this object's field, so it still runs.
	/// </summary>
	public void MiddlePress()
	{
		if(close)
			Close();

		ProcessCallback();
	}

	public void RightPress()
	{
		if(close)
			Close();

		ProcessCallback(Button.Yes);
	}

	public void LeftPress()
	{
		if(close)
			Close();

		ProcessCallback();
	}

	/// <summary>
	/// Clearing before invoking means later presses do nothing. It also means a callback that
	/// reopens this box keeps the new callback it sets.
	/// </summary>
	public void ProcessCallback(Button btn = Button.No)
	{
		if(pressCallback != null)
		{
			System.Action<Button> action = pressCallback;
			pressCallback = null;
			action(btn);
		}
	}
}
