/*
 * Grows the attached BoxCollider from size from to size to over time seconds, moving its centre
 * along z, then removes this component.
 */
using UnityEngine;

public partial class ColliderGrow : MonoBehaviour {
    public float time;


    BoxCollider box;
    float t;

    public void Awake ()
    {
        box = GetComponent<Collider>() as BoxCollider;
     
	}
	
	// Update is called once per frame
	public void Update () {
        box.size = Vector3.Lerp(from, to, t);
        // The centre's z is to.z*t/2. For example, to.z=4 at t=0.5 gives a centre z of 1.
        box.center = new Vector3(0, 0, to.z * t / 2);
        t += Time.deltaTime / time;
        if (t > 1)
            Destroy(this);
	}
}
