using UnityEngine;

public partial class SmallMech
{
    public GameObject AstroidParticle;
    public GameObject ImpactParticle;

    private Quaternion topQuat;
}
