/*
 * Attaches an ArcadeGrader.Type value to a GameObject as a component.
 */
using System;
using UnityEngine;

public class CreatureClassifier : MonoBehaviour
{
	public ArcadeGrader.Type type;
}
