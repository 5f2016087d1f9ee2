/*
 * Code-entry window. Submit shows a loading indicator, disables the input and button, and sends
 * the typed code to CodeManager.Register. The callback runs a coroutine that maps the error kind
 * or response text to a message, or on "ok" closes the window, plays an announcement and starts
 * the game. Afterwards the controls are re-enabled.
 */
using UnityEngine;
using System.Collections;

public class CodeRegisterGUI : WindowGUI 
{
	public GameObject LoadingUI;
	public UILabel inputLabel;
	public UIButtonMessage SubmitButton;
	
	public UILabel CodeUI;
	
	public void PlayDemo()
	{
		Close();
	}
	
	public void Submit()
	{
		string code = inputLabel.text;
		
		LoadingUI.gameObject.SetActive(true);
		CodeUI.GetComponent<UIInput>().GetComponent<Collider>().enabled = false;
		SubmitButton.enabled = false;
		
		CodeManager.Register(code, SubmitCallback);
	}

	public void SubmitCallback(RequestError error, string response)
	{
		// Wrapping the callback in a coroutine lets each message stay up before the controls are
		// re-enabled.
		StartCoroutine(SubmitCallbackRoutine(error, response));
	}
	
	public IEnumerator SubmitCallbackRoutine(RequestError error, string response)
	{
		LoadingUI.gameObject.SetActive(false);
		
		// Every failure waits 2 s, matching the info box duration, so the user cannot resubmit
		// while the message shows.
		switch (error)
		{
		case RequestError.Internet:
			InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
			yield return new WaitForSeconds(2f);
			break;
		case RequestError.Error:
			InfoBox.Show(Localization.Get("Message_TryAgain"), 2f, 0.5f);
			yield return new WaitForSeconds(2f);
			break;
		case RequestError.Timeout:
			InfoBox.Show(Localization.Get("Message_TimeOut"), 2f, 0.5f);
			yield return new WaitForSeconds(2f);
			break;
		case RequestError.CustomError:
			InfoBox.Show(response, 2f, 0.5f);
			yield return new WaitForSeconds(2f);
			break;
		case RequestError.None:
			if (response == "code error")
			{
				InfoBox.Show(Localization.Get("Message_InvalidCode"), 2f, 0.5f);
				yield return new WaitForSeconds(2f);
			}
			else if (response == "code is already taken")
			{
				InfoBox.Show(Localization.Get("Message_CodeTaken"), 2f, 0.5f);
				yield return new WaitForSeconds(2f);
			}
			else if (response == "ok")
			{
				Close();

				Announcer.Play(Announcer.Instance.OpenThePortal);

				GameManager.Instance.StartGame();
			}
			else
			{
				InfoBox.Show(Localization.Get("Message_ResponseError2"), 2f, 0.5f);
				yield return new WaitForSeconds(2f);
			}
			break;
		}
		
		CodeUI.GetComponent<UIInput>().GetComponent<Collider>().enabled = true;
		SubmitButton.enabled = true;
		yield break;
	}
}
