/*
 * A component whose per-frame Update is empty, so it adds no behaviour.
 */
using UnityEngine;

public class ArrowBox : MonoBehaviour
{
	void Update()
	{
	}
}
