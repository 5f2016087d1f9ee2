using UnityEngine;

// Fields of Chapter that it and its subclasses use but no part declared.
public partial class Chapter
{
    public GameObject[] Particles = new GameObject[0];
    public GameObject HolePrefab;
    public GameObject HolePrefabVR;
    public GameObject _floor;
    public GameObject platform;
    public Vector3[] pillarPositions = new Vector3[0];
    public GameObject[] coversPrefab;
    public Vector3[] coversPositions = new Vector3[0];
    protected GameObject[] covers;
    protected Vector3 SpawnDir;
    protected Vector3 randDir;
    Vector3 lastSpawnPosition;
}
