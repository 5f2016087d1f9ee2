/*
 * Spawns a copy of Particle at this object's position every 0.1 seconds, parented to the current
 * level, for Duration seconds or without end when Duration is -1.
 */
using UnityEngine;
using System.Collections;

public partial class Lighting2 : MonoBehaviour
{
    public float Duration;

    IEnumerator Start()
    {
        for (float curTime = 0; curTime < Duration || Duration == -1; curTime += 0.1f)
        {
            yield return new WaitForSeconds(0.1f);
            GameObject rune = Object.Instantiate<GameObject>(Particle);
            rune.transform.parent = GameManager.Instance.CurrentLevel.transform;
            rune.transform.position = this.transform.position;
        }
    }


	void Update ()
    {
    }
}
