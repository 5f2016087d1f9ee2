/*
 * Places shields around the VR platform and runs the board's grid effects. SpawnShields rebuilds
 * one shield per trap block beside the player. A rebuild is triggered at wave end and by a
 * countdown that Update runs down. It is skipped when nothing changed, or put off when the
 * player's direction has moved less than 45 degrees. GetBlocksCount and GetBlockAngle decide how
 * many shields there are and where they sit.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class VRPlatform : MonoBehaviour
{
    public Transform blockParent;
    private GridEffectNew _gridOut;
    public Transform playerTransform;
    public Light light;
    public Material skybox;
    /// <summary>
    /// Seconds until Update calls SpawnShields again; set to 10 after a rebuild and to 0.5 when a
    /// rebuild is put off.
    /// </summary>
    float timeTillUpdate = 10;

    public VRPlatform()
    {
        shields = new List<GameObject>();
        lastDir = Vector3.forward;
    }

    public void SpawnShields()
    {
        // Nothing to do while the shield count already matches the blocks and the countdown has
        // not run out.
        if (GetBlocksCount() == shields.Count && timeTillUpdate > 0)
        {
            return;
        }
        // Holds the player's position flattened to y = 0; its direction from the world origin is
        // compared with lastDir.
        var angle = Extender.ZeroY(Player.Instance.transform.position) * 1f;
        if (shields.Count > 0 && Vector3.Angle(angle, lastDir) < 45)
        {
            timeTillUpdate = 0.5f;
            return;
        }
        timeTillUpdate = 10;

        foreach (var shi in shields)
        {
            shi.GetComponentInChildren<Shield>().FadeOutDestroy(shi);
        }
        shields.Clear();

        var count = GetBlocksCount();
        for(int i = 0; i < count; ++i)
        {
            var go = Instantiate(shieldPrefab, transform.position, Quaternion.identity) as GameObject;
            go.transform.parent = Board.Current.transform;
            go.transform.localScale = shieldPrefab.transform.localScale;
            go.transform.parent = blockParent;
            // Each shield starts at the player's flattened position, faces the platform, turns 90
            // degrees, then orbits the platform by its block angle.
            go.transform.position = angle;
            go.transform.LookAt(blockParent.transform.position);
            go.transform.Rotate(0, 90, 0);
            go.transform.RotateAround(blockParent.position, Vector3.up, GetBlockAngle(i));
            shields.Add(go);
        }
        lastDir = angle;
    }

    public void Update()
    {
        timeTillUpdate -= Time.deltaTime;
        if(timeTillUpdate <= 0 && Stage.Current != null && Stage.Current.Started)
            SpawnShields();
    }

    public void Awake()
    {
        Stage.Current.WaveEndEvent += SpawnShields;
    }

    public void Start()
    {
        GameManager.Instance.SetSkyBox(skybox);
        GameManager.Instance.SetLight(light);
    }

    public float GetPlayerAngle()
    {
        var me = Extender.ZeroY(blockParent.position);
        var pl = Extender.ZeroY(Player.Instance.transform.position) - me;
        return Vector3.Angle(pl, blockParent.forward);
    }

    public int GetBlocksCount()
    {
        if (NetworkGame.instance)
            return 0;
        if (GameManager.Instance.IsTutorial())
            return 0;
        return PowerManager.GetTrapsCount();
    }

    public float GetBlockAngle(int index = 0)
    {
        // One block sits opposite at 180 degrees, two split to +90 and -90, and any other count,
        // zero included, uses 90.
        switch (GetBlocksCount())
        {
            case 1:
                return 180;
            case 2:
                if (index == 0)
                    return 90;
                else
                    return -90;
            default:
                return 90;
        }
    }

	public bool CanMove()
    {
		var angle = GetPlayerAngle();
        // Vector3.Angle never exceeds 180, so with one block the player may move anywhere except
        // exactly opposite blockParent.forward.
        return angle < GetBlockAngle();
	}

    public void GridOutBoard(float speed = 1)
    {
        var prefGone = (Resources.Load("GridIn") as GameObject).GetComponent<GridEffectNew>();
        var bGone = board.AddComponent<GridEffectNew>();
        bGone.Reverse = true;
        bGone.material = Resources.Load("GridOutMat") as Material;
        // Durations scale inversely with speed: speed 2 halves the prefab's times.
        bGone.GridOutTime = prefGone.GridOutTime * (1 / speed);
        bGone.GridInTime = prefGone.GridInTime * (1 / speed);
        float time = 0;
        bGone.StartGrinIn(ref time);
        _gridOut = bGone;
    }

    public void GridInBoard(float speed = 1)
    {
        if (_gridOut)
        {
            _gridOut.ReturnMats();
            _gridOut.ReturnTags();
        }
        var prefGone = (Resources.Load("GridIn") as GameObject).GetComponent<GridEffectNew>();
        var bGone = board.AddComponent<GridEffectNew>();
        bGone.Reverse = false;
        bGone.material = Resources.Load("GridOutMat") as Material;
        bGone.GridOutTime = prefGone.GridOutTime * (1 / speed);
        bGone.GridInTime = prefGone.GridInTime * (1 / speed);
        float time = 0;
        bGone.StartGrinIn(ref time);
    }
}
