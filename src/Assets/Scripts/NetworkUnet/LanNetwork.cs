/*
 * Finds other game instances on the local network over UDP port 7778. Start opens a listener that
 * keeps re-arming BeginReceive. Discover broadcasts a one-byte role flag to the subnet, and
 * ReceiveCallback files each sender into hosts or clients by that flag. Discover must run before
 * ReceiveCallback can drop the local machine's own broadcasts, and before IsMeHost has any address
 * to compare. OnDestroy closes the listener, which ends the receive loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Net;
using System.Net.Sockets;

public class LanNetwork : MonoBehaviour
{
    System.Net.Sockets.UdpClient listener;
    public static LanNetwork Instance;
    /// <summary>
    /// Bound to every local interface on the same port Discover sends to, so this instance also
    /// receives its own broadcasts.
    /// </summary>
    System.Net.IPEndPoint groupEP = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 7778);
    List<IPAddress> scanAdresses = new List<IPAddress>();
    List<IPAddress> myIPS = new List<IPAddress>();

    /// <summary>
    /// An address sits in at most one of these two sets, because ReceiveCallback moves it whenever
    /// its announced role changes.
    /// </summary>
    public HashSet<IPAddress> clients = new HashSet<IPAddress>();
    public HashSet<IPAddress> hosts = new HashSet<IPAddress>();
    public void Awake()
    {
        Instance = this;
    }
    public void OnDestroy()
    {
        Instance = null;
        if (listener != null)
        {
            listener.Close();
        }
    }
    // Use this for initialization
    public void Start()
    {
        listener = new UdpClient(groupEP);
        // The callback runs on a thread-pool thread, not on Unity's main thread.
        listener.BeginReceive(new AsyncCallback(ReceiveCallback), null);
    }
    public bool IsMeHost(IPAddress ip)
    {
        byte[] myIP = ip.GetAddressBytes();
        foreach (var m in myIPS)
        {
            byte[] otherIP = m.GetAddressBytes();
            if (myIP.Length == otherIP.Length)
            {
                bool isSame = false;
                for (int i = 0; i < myIP.Length - 1; i++)
                {
                    if (myIP[i] != otherIP[i])
                    {
                        isSame = true;
                        break;
                    }
                }
                if (!isSame)
                {
                    return myIP[myIP.Length - 1] < otherIP[myIP.Length - 1];
                }
            }
        }
        return false;
    }
    public IEnumerator Discover()
    {
        string hip = Network.player.ipAddress;
        scanAdresses.Clear();
        myIPS.Clear();
        IPAddress ipMy = IPAddress.Parse(hip);
        myIPS.Add(ipMy);

        var bytes = ipMy.GetAddressBytes();

        bytes[3] = 255;

        scanAdresses.Add(new IPAddress(bytes));
        Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

        s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);

        // Ten rounds 0.2 seconds apart give listeners about two seconds to catch at least one
        // packet.
        for (int i = 0; i < 10; i++)
        {
            foreach (var o in scanAdresses)
            {
                // Byte 1 announces a host and byte 0 a client, the same flag ReceiveCallback
                // tests.
                if (NetworkGame.IsHost)
                {
                    s.SendTo(new byte[] { 1 }, new IPEndPoint(o, 7778));
                }
                else
                {
                    s.SendTo(new byte[] { 0 }, new IPEndPoint(o, 7778));
                }
            }
            yield return new WaitForSeconds(0.2f);

        }
    }
    public void ReceiveCallback(IAsyncResult ar)
    {
        IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, 7778);
        
        Byte[] receiveBytes;
        try
        {
            // EndReceive fills groupEP with the sender's address.
            receiveBytes = listener.EndReceive(ar, ref groupEP);
        }
        catch (ObjectDisposedException)
        {
            return;
        }
        
        // Packets from the local address are dropped so this instance never lists itself.
        if (receiveBytes != null && receiveBytes.Length > 0 && !myIPS.Contains(groupEP.Address))
        {

            if (receiveBytes[0] == 1)
            {
                if (!hosts.Contains(groupEP.Address))
                {
                    hosts.Add(groupEP.Address);
                }
                if (clients.Contains(groupEP.Address))
                {
                    clients.Remove(groupEP.Address);
                }
            }

            else
            {
                if (!clients.Contains(groupEP.Address))
                {
                    clients.Add(groupEP.Address);
                }
                if (hosts.Contains(groupEP.Address))
                {
                    hosts.Remove(groupEP.Address);
                }
            }
        }
        // Re-arming after every packet keeps one receive pending.
        listener.BeginReceive(new AsyncCallback(ReceiveCallback), null);
    }
}
