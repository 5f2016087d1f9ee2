/*
 * After StartDelay seconds, spawns Amount objects one every Rate seconds, 10 units above this
 * thrower and under the current stage, each pushed by an explosion force and set to ignore the
 * thrower's collider.
 */
using UnityEngine;
using System.Collections;

public partial class Thrower : MonoBehaviour 
{

	public float Rate;
	public int Amount;
	public float StartDelay;
	public IEnumerator Start ()
	{
		yield return new WaitForSeconds(StartDelay);
		for(int i = 0; i < Amount; ++i)
		{
			// Prefabs cycle by index: with three Objects and Amount 5 the order is 0, 1, 2, 0, 1.
			var t = Instantiate(Objects[i%Objects.Length], transform.position + Vector3.up * 10, transform.rotation) as GameObject;
			t.transform.parent = GameManager.Instance.CurrentStage.transform;
			t.transform.localScale = Objects[i%Objects.Length].transform.localScale;
			t.GetComponent<Rigidbody>().AddExplosionForce(1000, t.transform.position - Vector3.down * 10, 10);
			Physics.IgnoreCollision(t.GetComponent<Collider>(), GetComponent<Collider>());
			t.SetActive(false);
			t.SetActive(true);
			yield return new WaitForSeconds(Rate);
		}
	}
}
