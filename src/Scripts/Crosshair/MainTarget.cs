using UnityEngine;

public class MainTarget : MonoBehaviour {
	
	
}
