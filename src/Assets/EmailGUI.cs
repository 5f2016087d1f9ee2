/*
 * Password-reset window: Send checks connectivity, then a coroutine checks that an email was
 * entered, requests a reset for its lowercase form and shows the server's reply in an info box.
 */
using UnityEngine;
using System.Collections;

public class EmailGUI : InOutWindowGUI
{
	public UIInput EmailInput;

	bool sending = false;

	public void Send()
	{
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
			return;
		}
		
		StartCoroutine(reset());
	}

	IEnumerator reset()
	{
		if (EmailInput.value.Length == 0)
		{
			InfoBox.Show(Localization.Get("ForgotEmail_EmptyEmail"), 2f, 0.5f);
			yield break;
		}
		
		// The sending flag prevents overlapping requests; finally clears it and unblocks the info
		// box once the request ends.
		if (sending)
			yield break;
		
		sending = true;
		
		try
		{
			InfoBox.Show(Localization.Get("ForgotEmail_Connecting"), 2f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			
			Request req = new Request();
			
			yield return StartCoroutine(TorderioServerAPI.ResetPassword(EmailInput.value.ToLower(), req));
			
			InfoBox.Show(req.output, 2f, 0.5f);
		}
		
		finally
		{
			sending = false;
			InfoBox.Unblock();
		}
	}
}
