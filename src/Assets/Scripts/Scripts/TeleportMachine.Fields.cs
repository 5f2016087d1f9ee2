using UnityEngine;

public partial class TeleportMachine
{
	public GameObject RotatingNoEntry;
	public GameObject Atom;
}
