/*
 * Fetches the current user's messages from the server into a static stack and sums their gems,
 * then lets the caller acknowledge them all and credit that sum to the user. GetMessages must
 * finish before MarkAllMessages, because the amount credited is the TotalGems that GetMessages
 * left behind. Both run as coroutines on the ServerAPI instance and share the static fields below.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Messages
{
    /// <summary>
    /// Filled by GetMessages; because it is a stack, enumeration returns messages in reverse server
    /// order.
    /// </summary>
    public static Stack<Message> All = new Stack<Message>();
    /// <summary>
    /// Set only when the server answered with response code 200, even if the list then turns out
    /// empty or malformed.
    /// </summary>
    public static bool GotAnswer = false;
    public static int TotalReceived;
    public static int TotalGems;

    public static IEnumerator GetMessages()
    {
        GotAnswer = false;
        All.Clear();

            yield return 0;
            Request req = new Request();
            yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.GetMessages(User.Current.UserID, User.Current.Token, req));
            try
            {
                if (req.error == RequestError.Success)
                {
                    if (req.json.ContainsKey("response_code") && req.json["response_code"].ToString() == "200")
                    {
                        GotAnswer = true;
                        var messages = req.json["messages"] as List<object>;

                        if (messages == null)
                        {
                            Debug.LogError("GetMessages: messages is null");
                            // Leaving here skips the gem sum below, so TotalGems keeps its earlier
                            // value; the finally block still records TotalReceived.
                            yield break;
                        }
                        foreach (object t in messages)
                        {
                            var dict = t as Dictionary<string, object>;
                            if (dict == null)
                            {
                                Debug.LogError("GetMessages: dictionary is null");
                                continue;
                            }
                            // Entries whose message value isn't a dictionary are skipped; a
                            // missing message key throws and ends the loop through the catch
                            // below.
                            dict = dict["message"] as Dictionary<string, object>;
                            if (dict == null)
                            {
                                Debug.LogError("GetMessages: message is null");
                                continue;
                            }
                            All.Push(new Message(dict));
                        }
                    }
                }
                else if (req.error != RequestError.Unauthorized)
                {
                    Debug.Log(req.output);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("GetMessages error: " + e.Message + " \r\noutput: " + req.output);
            }
            finally
            {
                // Runs after success, failure and early exit alike, so TotalReceived matches the
                // stack's size.
                TotalReceived = All.Count;
            }
        TotalGems = 0;
        foreach (Message msg in All)
        {
            TotalGems += msg.Gems;
        }
    }


    public static void MarkAllMessages()
    {
        ServerAPI.Instance.StartCoroutine(markAllMessages());
    }

    static IEnumerator markAllMessages()
    {
        // Retries once a second until the server accepts the call or the user logs out; gems are
        // credited locally only after a success.
        while (User.Current!=null)
        {
            Request req = new Request();

            yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.MarkAllMessages(User.Current.UserID, User.Current.Token, req));

            if (req.error == RequestError.Success)
            {
                User.Current.Gems += TotalGems;
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
