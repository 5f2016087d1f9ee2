/*
 * Logs the order in which nested coroutines run. Awake, Starting Call2, Call, Call3 and Ended
 * Start appear at once, because each coroutine runs until its first yield. Call3 end follows 3 s
 * later and Call end 1 s after that.
 */
using UnityEngine;
using System.Collections;

public class TestingShit : MonoBehaviour
{
    public void Awake()
    {
        Debug.Log("Awake");
    }
    // Use this for initialization
    void Start () {

        Debug.Log("Starting Call2");
        StartCoroutine(Call2());
        Debug.Log("Ended Start");
    }

    public IEnumerator Call()
    {
        Debug.Log("Call");
        yield return StartCoroutine(Call3());
        yield return new WaitForSeconds(1);
        Debug.Log("Call end");
    }

    public IEnumerator Call2()
    {
        return Call();
	}
	public IEnumerator Call3()
	{
		Debug.Log("Call3");
		yield return new WaitForSeconds(3);
		Debug.Log("Call3 end");
	}
}
