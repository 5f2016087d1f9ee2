/*
 * Holds two integers, Default and Depth, that other windows reach through their RankGUI fields.
 */
using X;
using UnityEngine;

public class RankGUI : MonoBehaviour {

	public int Default;
	public int Depth;

	public void Start() {
	}

	public void Update() {
	}
}
