using UnityEngine;

public partial class ShieldGenerator
{
    public GameObject endOfLighting;
}
