using UnityEngine;
using System;

/// <summary>
/// Serializable, so segments can be edited as inspector fields.
/// </summary>
[System.Serializable]
public class BendingSegment
{
	/// <summary>
	/// First transform.
	/// </summary>
	public Transform firstTransform;
	/// <summary>
	/// Last transform.
	/// </summary>
	public Transform lastTransform;
	/// <summary>
	/// The bending multiplier, higher is faster to follow the endTransform.
	/// </summary>
	public float bendingMultiplier = 0.6f;
	/// <summary>
	/// The maximum angle difference between the last frame's rotation and the current rotation, this limits the bendingMultiplier from being too fast around the axis.
	/// </summary>
	public float maxAngleDifference = 30;
	/// <summary>
	/// The maximum bending angle. The maximum angle the transform can be bent for itself.
	/// </summary>
	public float maxBendingAngle= 80;
	/// <summary>
	/// The threshold angle difference. If the two transform angles end up less then this value apart then the transform angle is set straight to match the end transform angle.
	/// </summary>
	public float thresholdAngleDifference;
	/// <summary>
	/// The responsiveness. This basically is a percentage of maxBending angle, so the difference between responsiveness 5 and responsiveness 8 is that responsiveness 8 can bend passed the point where the joint will stop performing the effect.
	/// </summary>
	public float responsiveness = 5;
	/// <summary>
	/// Being internal, Unity does not serialize these; they start at zero on each load.
	/// </summary>
	internal float angleH, angleV;
	internal int chainLength;
}
/// <summary>
/// Non affected joints. This stores affectors of an end transform.
/// </summary>
[System.Serializable]
public class NonAffectedJoints
{
	/// <summary>
	/// Joint.
	/// </summary>
	public Transform joint;
	/// <summary>
	/// Effect.
	/// </summary>
	public float effect;
}
