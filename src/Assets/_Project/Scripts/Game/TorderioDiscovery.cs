using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// LAN game discovery. A host broadcasts data starting with "S"; a searching player (StartAsClient)
// notes each address it hears such a broadcast from, and GetServers lists those heard lately,
// for NetworkGame to connect to. myID is the searcher's own data, whose echo is ignored.
public class TorderioDiscovery : NetworkDiscovery
{
    const float Fresh = 3f;

    public string myID;

    readonly Dictionary<string, float> heard = new Dictionary<string, float>();

    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (string.IsNullOrEmpty(data) || data[0] != 'S' || data == myID || data == "S" + myID)
        {
            return;
        }
        if (fromAddress.StartsWith("::ffff:"))
        {
            fromAddress = fromAddress.Substring(7);
        }
        heard[fromAddress] = Time.realtimeSinceStartup;
    }

    public List<string> GetServers()
    {
        List<string> servers = new List<string>();
        foreach (KeyValuePair<string, float> server in heard)
        {
            if (Time.realtimeSinceStartup - server.Value <= Fresh)
            {
                servers.Add(server.Key);
            }
        }
        return servers;
    }
}
