/*
 * On Start, broadcasts Method through Stage.Current's hierarchy, then destroys itself.
 */
using UnityEngine;

public class SendMessageStage : MonoBehaviour {
	public string Method;
	void Start(){
		
		Stage.Current.BroadcastMessage(Method,SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
