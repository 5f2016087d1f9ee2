/*
 * Tracks connectivity in the static Online flag and tells registered callbacks only when it
 * changes. TestConnection resolves a public host name with a 5 s limit, then pings the first
 * address it finds for up to 5.1 s. Start launches CheckToken, which validates the logged-in
 * user's token with the server every 10 s while online.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using UnityEngine;

public class OfflineListener : MonoBehaviour
{
    public static bool                 Online   = true;
    private static List<Action<bool>>  callbacks = new List<Action<bool>>();

    public void Awake()
    {
    }

    public IEnumerator TestConnection()
    {
        IPAddress googleAddress = IPAddress.None;

        IAsyncResult res = Dns.BeginGetHostAddresses("www.google.com", null, null);

        Stopwatch w = Stopwatch.StartNew();

        while (!res.IsCompleted && w.ElapsedMilliseconds < 5000)
        {
            yield return 0;
        }

        IPAddress[] adrs = null;

        try
        {
            if (res.IsCompleted)
            {
                // A lookup that is still pending or throws leaves adrs null, which counts as
                // offline.
                adrs = Dns.EndGetHostAddresses(res);
            }
        }
        catch { }

        if (adrs != null && adrs.Length > 0)
        {
            googleAddress = adrs[0];
        }
        else 
        {
            setOnline(false);
            yield break;
        }

        Ping ping = new Ping(googleAddress.ToString());
        w.Reset();
        w.Start();

        while (!ping.isDone && w.ElapsedMilliseconds < 5100)
        {
            yield return 0;
        }

        // Unity's Ping reports time -1 when no reply arrived, so a timeout also counts as offline.
        setOnline(ping.time != -1);

        ping.DestroyPing();
    }
    
    public IEnumerator Start()
    {
        base.StartCoroutine(this.CheckToken());
        yield break;
    }

    public IEnumerator CheckToken()
    {
        while (gameObject)
        {
            // The first check runs only after 10 seconds; while offline, it polls every 0.5 s.
            yield return new WaitForSeconds(10f);

            while (!Online)
            {
                yield return new WaitForSeconds(0.5f);
            }

            if (User.Current != null)
            {
                yield return base.StartCoroutine(TorderioServerAPI.CheckToken(new Request()));
            }
        }
    }

    private static void setOnline(bool online)
    {
        if (Online != online)
        {
            Online = online;
            onChange(online);
        }
    }

    private static void onChange(bool online)
    {
        for (int i = 0; i < callbacks.Count; i++)
        {
            // Each listener gets its own try, so one that throws does not stop the others.
            try
            {
                callbacks[i].Invoke(online);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
            }
        }
    }

    public static void AddListener(Action<bool> callback, bool call = true)
    {
        // Duplicates are not filtered, so a callback added twice is called twice; by default it
        // also gets the current state at once.
        callbacks.Add(callback);
        if (call)
        {
            callback(Online);
        }
    }

    public static void RemoveListener(Action<bool> callback)
    {
        if (callbacks.Contains(callback))
        {
            callbacks.Remove(callback);
        }
    }
}
