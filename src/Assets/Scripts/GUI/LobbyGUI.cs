/*
 * Runs the multiplayer lobby window. Open disables the host buttons, shows the waiting message,
 * spawns GameManager's Network prefab and starts multiplayer. OnActive starts UpdateNames, which
 * refreshes the player slots and visibility every 0.3 seconds until the window is closed.
 * StartGame acts only on the host: it records the player count, sends it by RPC, destroys
 * discovery and applies versus or coop settings. Back stops multiplayer before closing, and Close
 * also hides the network GUI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LobbyGUI : InOutWindowGUI
{
    public GameObject playerList;
    public GameObject waitingForPlayers;
    public GameObject waitingForHost;
    public GameObject playButtons;
    public UIToggle coopToggle;
    public UIToggle versusToggle;

    /// <summary>
    /// Pairs a slot's root object with its name label; players holds one Slot per row shown.
    /// </summary>
    [Serializable]
    public class Slot
    {
        public GameObject active;
        public UILabel name;
    };

    public List<Slot> players = new List<Slot>();
    public List<UIButton> hostButtons = new List<UIButton>();

    public override void Close()
    {
        NetworkGame.instance.HideGUI();
        base.Close();
    }

    public void Back()
    {
        NetworkGame.instance.StopMultiplayer();
        Close();
    }
    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);

        for (int i = 0; i < hostButtons.Count; ++i)
        {
            hostButtons[i].isEnabled = false;
        }
        playerList.SetActive(false);
        waitingForPlayers.SetActive(true);

        GameObject.Instantiate<GameObject>(GameManager.Instance.Network);
        NetworkGame.instance.StartMultiplayer();
    }

    public IEnumerator UpdateNames()
    {
        while (NetworkPlayer.Instance == null) yield return 0;
        while (!closed)
        {
            int i = 0;
            bool ready = true;

            // All slots are hidden first so slots left over from players who have gone stay
            // hidden.
            foreach (Slot s in players)
            {
                s.active.SetActive(false);
            }

            foreach (NetworkPlayer p in NetworkPlayer.players)
            {
                if (p.gameObject.activeSelf)
                {
                    // i counts only active players, so slots are filled in order with no gaps, and
                    // players needs at least as many slots as there are active players.
                    players[i].active.gameObject.SetActive(true);

                    players[i].name.text = p.playerName;

                    if (!p.playerReady)
                    {
                        ready = false;
                    }

                    i += 1;
                }
            }

            // Counts every entry in NetworkPlayer.players, whether or not its object is active.
            bool playersCome = (NetworkPlayer.players.Count >= 2);

            playerList.SetActive(playersCome);
            waitingForPlayers.SetActive(!playersCome);

            // Clients see the waiting-for-host message, and only the host sees the play buttons.
            waitingForHost.SetActive(!NetworkPlayer.IsHost);
            playButtons.SetActive(NetworkPlayer.IsHost);

            for (int j = 0; j < hostButtons.Count; ++j)
            {
                hostButtons[j].isEnabled = playersCome;
            }

            yield return new WaitForSeconds(0.3f);
        }

    }


    public void StartGame()
    {
        if (NetworkGame.IsHost)
        {

            NetworkGame.playersCount = NetworkPlayer.players.Count;
            NetworkPlayer.Instance.CallRpcSetPlayersCount(NetworkGame.playersCount);

            NetworkGame.instance.DestoryDiscovery();
            if (versusToggle.value)
            {
                GameManager.Instance.MultiplayerSettings();
            }
            else
            {
                GameManager.Instance.CoopSettings();
            }
        }
    }
    public void Ready()
    {
        NetworkPlayer.Instance.CallCmdReadyLobby();
    }

    public override void OnActive()
    {
        base.OnActive();

        StartCoroutine(UpdateNames());
    }
}
