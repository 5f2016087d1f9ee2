/*
 * Registration form that checks email and nickname availability with the server, colouring each
 * field white while checking, green when available and red otherwise. The Check methods restart
 * their coroutine by name, so a newer edit cancels an older check, and the nickname check waits a
 * second first. Submit blocks double submission. Register validates locally, sends the request and
 * on success closes the windows and logs the user in.
 */
using System;
using UnityEngine;
using System.Collections;

public class RegisterGUI : InOutWindowGUI
{
	public UIInput FullNameInput;
	public UIInput NicknameInput;
	public UIInput EmailInput;
	public UIInput PasswordInput;
	public UIInput DayInput;
	public UIInput YearInput;
	public UIInput MonthInput;

	public UICheckbox MaleCheckBox;
	public UICheckbox FemaleCheckBox;

	private bool canRegister;
	private bool registering = false;

	public void BackToLogin()
	{
		Close();
		GUIManager.Instance.ShowWelcome(null, true);
	}

	public void TermsAndConditions()
	{
		Application.OpenURL ("http://studio.example/privacy/privacy.pdf");
	}

	/// <summary>
	/// Coroutines are started and stopped by name because StopCoroutine(string) only stops
	/// coroutines that were started with a string.
	/// </summary>
	public void CheckEmail()
	{
		StopCoroutine ("checkEmail");
		StartCoroutine ("checkEmail");
	}

	public void CheckEmailNow()
	{
		TrimFields ();

		StopCoroutine ("checkEmail");
		StopCoroutine ("checkEmailNow");
		StartCoroutine ("checkEmailNow");
	}

	/// <summary>
	/// Only resets the field to white; the server check happens in checkEmailNow.
	/// </summary>
	public IEnumerator checkEmail() {
		EmailInput.activeTextColor = Color.white;
		EmailInput.label.color = EmailInput.activeTextColor;

		yield break;
	}

	public void TrimFields()
	{
		// The nickname loses spaces, tabs and line breaks at its ends only; the email goes through
		// RemoveWhiteSpace.
		NicknameInput.value = NicknameInput.value.TrimStart (new char[] { ' ', '\t', '\n', '\r' }).TrimEnd (new char[] { ' ', '\t', '\n', '\r' });
		EmailInput.value = EmailInput.value.RemoveWhiteSpace ();
	}

	public bool EmailInvalid() {
		return !EmailInput.value.Contains("@")
			|| !EmailInput.value.Contains(".")
			|| EmailInput.value.LastIndexOf('.') == EmailInput.value.Length - 1
			|| EmailInput.value.Contains(" ");
	}

	public IEnumerator checkEmailNow() {
		EmailInput.activeTextColor = Color.white;
		EmailInput.label.color = EmailInput.activeTextColor;

		// When offline, the field stays white and canRegister keeps its last value.
		if (Application.internetReachability == NetworkReachability.NotReachable)
			yield break;

		TrimFields();

		if (!EmailInvalid()) {

			Request req = new Request ();
			yield return StartCoroutine (TorderioServerAPI.CheckEmail (EmailInput.value, req));

			if (req.error == RequestError.None) {

				//We only need to make sure the email is available since format is validated client side at this point.
				if (req.json.ContainsKey ("is_available"))
				if ((bool)req.json ["is_available"]) {
						EmailInput.activeTextColor = Color.green;
						EmailInput.label.color = EmailInput.activeTextColor;
						canRegister = true;
						yield break;
					}
			}
		}

		// Reached for a bad format, a request error, a missing key or an unavailable address.
		canRegister = false;
		EmailInput.activeTextColor = Color.red;
		EmailInput.label.color = EmailInput.activeTextColor;
	}

	public void CheckNickname()
	{
		TrimFields ();

		StopCoroutine ("checkNickname");
		StartCoroutine ("checkNickname");
	}

	public void CheckNicknameNow()
	{
		TrimFields ();

		StopCoroutine ("checkNickname");
		StopCoroutine ("checkNicknameNow");
		StartCoroutine ("checkNicknameNow");
	}

	public IEnumerator checkNickname() {
		NicknameInput.activeTextColor = Color.white;
		NicknameInput.label.color = NicknameInput.activeTextColor;

		if (NicknameInput.value.Length <= 0)
			yield break;

		// CheckNickname stops this coroutine before restarting it, so an edit within this second
		// restarts the wait. Only the last edit in a burst sends a request.
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (checkNicknameNow());
	}

	public IEnumerator checkNicknameNow() {
		NicknameInput.activeTextColor = Color.white;
		NicknameInput.label.color = NicknameInput.activeTextColor;

		if (Application.internetReachability == NetworkReachability.NotReachable)
			yield break;

		TrimFields();

		// Trimming can leave an empty nickname, which is shown white rather than red.
		if (NicknameInput.value.Length <= 0)
		{
			NicknameInput.activeTextColor = Color.white;
			NicknameInput.label.color = NicknameInput.activeTextColor;
			yield break;
		}

		Request req = new Request ();
		yield return StartCoroutine (TorderioServerAPI.CheckNickname (NicknameInput.value, req));

		if (req.error == RequestError.None)
			if (req.json.ContainsKey ("is_available"))
				if ((bool)req.json ["is_available"]) {
			NicknameInput.activeTextColor = Color.green;
			NicknameInput.label.color = NicknameInput.activeTextColor;
			canRegister = true;
			yield break;
		}

		canRegister = false;
		NicknameInput.activeTextColor = Color.red;
		NicknameInput.label.color = NicknameInput.activeTextColor;
	}

	public void Submit()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			InfoBox.Show (ServerAPI.NoInternetMessage, 2f, 0.5f, null, false);
			return;
		}
		
		// Ignores presses while a registration runs; Register's finally clears the flag.
		if (registering)
			return;
		registering = true;

		StartCoroutine ("Register");
	}

	public IEnumerator Register()
	{
		// The finally runs on every exit, including the early yield breaks. So the block is lifted
		// and registering is reset even when validation fails before any block was shown.
		try {
			if (NicknameInput.value.Length == 0 || PasswordInput.value.Length == 0) {
				InfoBox.Show (Localization.Get ("Register_FieldsEmpty"), 2f, 0.5f, null, false);
				yield break;
			}

			 TrimFields ();

			var email = EmailInput.value.ToLower();
			if (string.IsNullOrEmpty(email))
				email = string.Empty;

			// An empty email is allowed; only a non-empty one has to pass EmailInvalid.
			if (email.Length > 0 && EmailInvalid()) {
				InfoBox.Show (Localization.Get ("Register_EmailInvalid"), 2f, 0.5f, null, false);
				yield break;
			}

			InfoBox.ShowBlock (Localization.Get ("Login_Message"), null, 30f, true);

			Request req = new Request ();
			// Sends 'M' when the male box is checked and 'F' otherwise, including when neither box
			// is checked. The platform is "ios" only on iPhone and "android" everywhere else.
			yield return StartCoroutine (TorderioServerAPI.Register (
				email,
				PasswordInput.value,
				NicknameInput.value,
				MaleCheckBox.isChecked ? 'M' : 'F',
				Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android",
				req));

			// A null output counts as success; any other output is shown as the error text.
			if (req.output == null) {
				CloseAll (null);
				// The login event and the game mode menu wait SwitchTime plus 0.1 seconds after
				// all windows are told to close.
				this.GlobalDelayAction(SwitchTime + 0.1f, delegate {
					User.Current.EventLogin ();
					GUIManager.Instance.ShowGameModeMenu(false, true);
				});
			} else {
				InfoBox.Show (req.output, 2f, 0.5f, null, false);
			}
		} finally {
			InfoBox.Unblock ();
			registering = false;
		}
	}
}
