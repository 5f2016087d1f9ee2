/*
 * Sends HTTP GET and form POST requests to a fixed base URL through WWW coroutines and fills a
 * caller-owned Request with an error kind, a text output and, on success, the parsed JSON object.
 * Callers run Post or Get as a coroutine and read the Request after it ends. Reachability is
 * cached in a static field refreshed every 2 seconds by Start, so requests fail at once with
 * RequestError.Internet when it reports no connection. Answer waits with a real-time timeout, then
 * processServerOutput maps status, error text and body onto the Request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System.Text;
using System.Net;
using System;

public class Request {
	public RequestError error;
	public string output;
	public Dictionary<string, object> json;
}

public class HttpRequestCreator : System.Net.IWebRequestCreate
{
    public System.Net.WebRequest Create(Uri uri)
    {
        return HttpWebRequest.Create(uri);
    }
}

public class ServerAPI : MonoBehaviour
{
	public static ServerAPI Instance;
	/// <summary>
	/// Checked against realtimeSinceStartup in Answer, so a paused timeScale does not stretch it.
	/// </summary>
	public static int TimeOutSeconds = 15;

	private static string udid;

    public static string ServerURL = "https://api-multigame.torderio.example/api/v1/";

	public static string NoInternetMessage {
		get {
			return Localization.Get("Message_NoInternet");
		}
	}
	public static string CannotConnectMessage {
		get {
			return Localization.Get("Message_CannotConnect");
		}
	}

	public static bool ShowDebug {
		get {
			return Application.isEditor;
		}
    }

	private static NetworkReachability networkReachability;

	protected void Awake()
	{
		Instance = this;
		networkReachability = Application.internetReachability;
	}

	void OnDestroy ()
	{
		Instance = null;
	}

	public static string UDID
	{
		get
		{
			// Read once from the device and cached for later calls.
			if(string.IsNullOrEmpty(udid))
			{
				udid = SystemInfo.deviceUniqueIdentifier;
			}
			return udid;
		}
	}

	static string GetDID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public IEnumerator Start() {
		// The loop ends once this object is destroyed.
		while(gameObject) {
			networkReachability = Application.internetReachability;
			yield return new WaitForSeconds(2);
		}
	}

	public static IEnumerator Post(string command, Request req, params string[] postArgs)
	{
		if (networkReachability == NetworkReachability.NotReachable)
		{
			req.output = NoInternetMessage;
			req.error = RequestError.Internet;
			yield break;
		}
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/x-www-form-urlencoded";
		yield return Answer(new WWW(ServerURL + command, Encoding.UTF8.GetBytes(PostData(postArgs)), headers), req, command);
	}

	public static IEnumerator Get(string command, Request req, params string[] args)
    {
		// A call with one string argument binds to the string overload below and is sent as a
		// ready query; pairs go through PostData.
		return Get(command, req, PostData(args));
	}
	public static IEnumerator Get(string command, Request req, string postArgs)
    {
		if (networkReachability == NetworkReachability.NotReachable)
		{
			req.output = NoInternetMessage;
			req.error = RequestError.Internet;
			yield break;
		}
		yield return Answer(new WWW(ServerURL + command + "?" + postArgs), req, command);
	}

	// Waits for the server's answer, at most TimeOutSeconds, and reads it into req.
	static IEnumerator Answer(WWW www, Request req, string command)
	{
		float start = Time.realtimeSinceStartup;
		while (!www.isDone)
		{
			if (Time.realtimeSinceStartup - start > TimeOutSeconds)
			{
				timeOutRequest(www, req, command);
				yield break;
			}
			yield return null;
		}
		// Both paths dispose the WWW; on timeout timeOutRequest does it.
		processServerOutput(www, req, command);
		www.Dispose();
	}

	public static void timeOutRequest(WWW www, Request req, string command)
	{
		if (OfflineListener.Online)
		{
			req.error = RequestError.Timeout;
            req.output = "Time out.";
		}
		else
		{
			req.error = RequestError.Internet;
			req.output = NoInternetMessage;
		}
		www.Dispose();
	}

	public static void processServerOutput(WWW www, Request req, string command)
	{
		int statusCode = 0;
		if (www.responseHeaders.ContainsKey("STATUS"))
		{
			string st = www.responseHeaders["STATUS"];
			try
			{
				// "200 OK" parses from the first token; "HTTP/1.1 200 OK" fails there and yields
				// 200 from the second. If both fail the code is -1.
				statusCode = int.Parse(st.Split(' ')[0]);
			}
			catch
			{
				try
				{
					statusCode = int.Parse(st.Split(' ')[1]);
				}
				catch
				{
					statusCode = -1;
				}
			}
		}
		// A 401, or either Java authentication IOException text, notifies GameManager and marks
		// the request Unauthorized.
		if (statusCode == 401 || www.error == "java.io.IOException: No authentication challenges found" || www.error == "java.io.IOException: Received authentication challenge is null")
		{
			GameManager.Instance.Unathorized();
			req.error = RequestError.Unauthorized;
			req.output = "Unauthorized";
		}
		else if (www.error != null && www.error.Contains("java.net.UnknownHostException"))
		{
			if (OfflineListener.Online)
			{
				req.output = CannotConnectMessage;
				req.error = RequestError.Internet;
			}
			else
			{
				req.output = NoInternetMessage;
				req.error = RequestError.Internet;
			}
		}
		else if (string.IsNullOrEmpty(www.error))
		{
			req.error = RequestError.None;
			req.output = www.text;
			if (ShowDebug)
			{
				Debug.Log(command + " Answer: " + req.output);
			}
            try
			{
			    // The body must be a JSON object: arrays, scalars or invalid JSON become
			    // CustomError with "Server error.".
			    req.json = Json.Deserialize(req.output) as Dictionary<string, object>;
			    if (req.json == null)
			    {
				    req.error = RequestError.CustomError;
				    req.output = "Server error.";
			    }
            } catch {
			    req.error = RequestError.CustomError;
			    req.output = "Server error.";
            }
        }
		else
		{
			req.error = RequestError.Error;
			req.output = www.error;

			if (ShowDebug)
			{
				Debug.LogError(command + " Answer: " + req.output);
			}
		}
	}

	public static string PostData(params string[] args)
	{
		// Arguments come as key, value pairs, so an odd count throws.
		if ((args.Length % 2) != 0)
			throw new Exception("Post data args missing args.");

		var capacity = args.Length * 2;

		foreach (var val in args)
			capacity += val.Length;

		var res = new System.Text.StringBuilder(capacity);
		// ("id", "5", "name", "a") gives "id=5&name=a"; values are appended as given, so any
		// encoding is up to the caller.
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			if (i > 0)
				res.Append("&");
			res.Append(args[i].ToString()); res.Append("="); res.Append(args[i + 1].ToString());
		}
		return res.ToString();
	}

}
