using UnityEngine;

// Fields of FollowCamParticle that its code uses but no part declared.
public partial class FollowCamParticle
{
	Vector3 initPosition;
}
