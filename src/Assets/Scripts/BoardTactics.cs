/*
 * Places defensive shields around this object, on the host only. Start subscribes SpawnShields to
 * the stage's wave-end event, and Update also calls it whenever the countdown in timeTillUpdate
 * expires while the stage is started. SpawnShields rebuilds the shields only when the player has
 * moved at least 45 degrees since the last placement. Otherwise it retries half a second later.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class BoardTactics : MonoBehaviour {
    float timeTillUpdate;
    /// <summary>
    /// With these values, Update first tries to spawn 10 seconds in, and lastDir starts along world
    /// forward.
    /// </summary>
    public BoardTactics()
    {
        shields = new List<GameObject>();
        timeTillUpdate = 10;
        lastDir = Vector3.forward;
    }

    public void SpawnShields()
    {
        // Skips the call while the count already matches and the countdown has not run out. A
        // mismatch forces a rebuild, for example in the tutorial, where the count becomes 0 while
        // one shield still exists.
        if (GetBlocksCount() == shields.Count && timeTillUpdate > 0) return;
        // The angle is taken between the player's world position vectors with height zeroed, that
        // is, around the world origin.
        var pos = Extender.ZeroY(Player.Instance.transform.position) * 1.0f;
        var hasShield = shields.Count > 0;
        // Example: if the player has moved 30 degrees, the shields are kept and checked again in
        // 0.5 s; at 60 degrees they are rebuilt.
        if (shields.Count > 0 && Vector3.Angle(pos, lastDir) < 45.0f)
        {
            timeTillUpdate = 0.5f;
            return;
        }
        timeTillUpdate = 10f;
        foreach (GameObject go in shields)
        {
            go.GetComponentInChildren<Shield>().FadeOutDestroy(go);
        }
        shields.Clear();
        // Only the rotation from these steps survives, since the local position is reset to zero
        // afterwards. Each shield faces this object, is turned by GetBlockAngle (180 for one
        // block) and is then flipped to face outward.
        for (int i = 0, max = GetBlocksCount(); i < max; i++)
        {
            GameObject go = Instantiate(trapPrefab, transform.position, Quaternion.identity);
            go.transform.parent = transform;
            go.transform.position = pos;
            go.transform.LookAt(transform.position);
            go.transform.localScale = trapPrefab.transform.localScale;
            go.transform.RotateAround(transform.position, Vector3.up, GetBlockAngle(i));
            go.transform.localPosition = Vector3.zero;
            go.transform.forward = -go.transform.forward;
            shields.Add(go);
            NetworkGame.Spawn(go);
        }
        lastDir = pos;
    }

    public void Update()
    {
        timeTillUpdate -= Time.deltaTime;
        if (timeTillUpdate <= 0)
        {
            if (NetworkPlayer.IsHost && Stage.Current != null && Stage.Current.Started)
                SpawnShields();
        }
    }

    public void Start()
    {
        if (!NetworkPlayer.IsHost)
        {
            return;
        }

        Stage.Current.WaveEndEvent += this.SpawnShields;
    }

    List<GameObject> shields;
    Vector3 lastDir;
    /// <summary>
    /// Returns an angle from 0 to 180 degrees between forward and the horizontal direction to the
    /// player.
    /// </summary>
    public float GetPlayerAngle()
    {
        Vector3 ourPos = Extender.ZeroY(transform.position);
        Vector3 toPlayer = Extender.ZeroY(Player.Instance.transform.position) - ourPos;
        return Vector3.Angle(toPlayer, transform.forward);
    }

    public int GetBlocksCount()
    {
        if (GameManager.Instance.IsTutorial())
        {
            return 0;
        }
        return 1;
    }

    public float GetBlockAngle(int index = 0)
    {
        switch (GetBlocksCount())
        {
            case 1:
                return 180f;
            case 2:
                return index == 0 ? 90f : -90f;
            default:
                return 90f;
        }
    }

    /// <summary>
    /// With one block the limit is 180 degrees, so this is false only when the player is exactly
    /// behind.
    /// </summary>
    public bool CanMove()
    {
        return GetPlayerAngle() < GetBlockAngle(0);
    }
}
