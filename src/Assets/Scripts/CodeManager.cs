/*
 * Checks registration codes with a server and gates the board behind a code screen. Register runs
 * RegisterRequest on the singleton set in Awake. The coroutine sends the lowercased key, device
 * id, platform and stored board id, and reports the outcome through the callback on each of its
 * three paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

public class CodeManager : MonoBehaviour
{
    public static CodeManager Instance;

    public void Awake()
    {
        Instance = this; 
    }

    /// <summary>
    /// True in teaser or demo mode or once the board has been shown. Otherwise it opens the code
    /// screen and returns false.
    /// </summary>
    public bool BoardUnlocking() 
    {
        if (GameManager.Instance.Teaser || GameManager.Instance.Demo) return true;

        if (!User.BoardShown)
        {
            GUIManager.Instance.ShowCodeScreen(null, true);
            return false;
        }
        
        return true;
    }

    public static void Register(string key, System.Action<RequestError, string> callBack)
    {
        Instance.StartCoroutine(Instance.RegisterRequest(key, callBack));
    }

    public IEnumerator RegisterRequest(string key, System.Action<RequestError, string> callback)
    {
        yield return 0;

        key = key.ToLower();

        Request req = new Request();
        req.error = RequestError.None;
        // Only the iPhone player reports ios and every other platform reports android. BoardID
        // defaults to 1.
        yield return StartCoroutine(TorderioServerAPI.CheckCode(key, ServerAPI.UDID, Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android", PrefSec.GetInt("BoardID", 1).ToString(), req));
        if (req.error == RequestError.None)
        {
            bool success = false;
            // A reply without is_valid counts as an invalid code.
            if (req.json.ContainsKey("is_valid"))
            {
                success = (bool)req.json["is_valid"];
            }
            if (success)
            {
                // Stores the granted gems before the callback, so the caller sees them on "ok".
                User.NewUserGems = int.Parse(req.json["registration_gems"].ToString());
                callback(RequestError.None, "ok");
                yield break;
            }
            else
            {
                // An invalid code still reports RequestError.None, so callers tell success apart
                // only by the "ok" text.
                callback(RequestError.None, req.json["response_text"].ToString());
                yield break;
            }
        }
        else
        {
            // Transport errors pass the error and the raw response output.
            callback(req.error, req.output);
            yield break;
        }
    }
}
