/*
 * Checks that BehaviourTree advances a coroutine one yield per Tick, including into a nested
 * IEnumerator. Four ticks in Start must move test to 1, 2, 3 and 4, logging a letter on each
 * mismatch, and Update keeps ticking afterwards.
 */
using UnityEngine;
using System.Collections;

public class TestAI : MonoBehaviour {

	public BehaviourTree tree;

	int test;
	public void Start ()
	{
		test = 0;
		tree = new BehaviourTree(this);
		tree.Add(Test());
		if(test != 0)
		{
			Debug.LogError(" A");
		}
		tree.Tick();
		if(test != 1)
		{
			Debug.LogError(" B");
		}
		tree.Tick();
		if(test != 2)
		{
			Debug.LogError(" C");
		}
		tree.Tick();
		if(test != 3)
		{
			Debug.LogError(" D");
		}
		tree.Tick();
		if(test != 4)
		{
			Debug.LogError(" E");
		}
	}

	public void Update()
	{
		tree.Tick();
	}

	public IEnumerator Test()
	{
		test = 1;
		yield return 0;
		test = 2;
		yield return Test2();
	}

	public IEnumerator Test2()
	{
		test = 3;
		yield return 0;
		test = 4;
		Debug.Log("One");

		yield return new WaitForSeconds(0.1f);
		Debug.Log("Two");
		test = 5;
		yield return new WaitForSeconds(0.1f);
		Debug.Log("Ended");
		// Yields a fresh Test2, so the sequence repeats.
		yield return Test2();
	}
}
