using UnityEngine;

public partial class SpawnManager
{
    GameObject SpawnerContainer;
}
