using System;
using UnityEngine;

// Fields of LinkedDestroy that its code uses but no part declared.
public partial class LinkedDestroy
{
	public GameObject Linked;
	public Action<GameObject> Callback;
}
