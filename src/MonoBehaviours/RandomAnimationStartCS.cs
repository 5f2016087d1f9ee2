using UnityEngine;

public class RandomAnimationStartCS : MonoBehaviour 
{


	// Use this for initialization
	void Start () 
    {
        // A random normalized start time in [0,1] keeps copies out of sync.
        this.GetComponent<Animator>().Play(0, -1, Random.value);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
