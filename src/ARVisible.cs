using UnityEngine;

// Keeps an object that is spawned onto the board (power-ups, SmartArrow parts) visible only while the
// board is tracked, as the Board does with what it already holds when tracking is found or lost.
public class ARVisible : MonoBehaviour
{
    bool shown;

    public void Start()
    {
        check();
    }

    public void Update()
    {
        if (GameManager.Tracked() != shown)
        {
            check();
        }
    }

    public void check()
    {
        shown = GameManager.Tracked();
        foreach (Renderer rndr in gameObject.GetComponentsInChildren<Renderer>())
        {
            rndr.enabled = shown;
        }
    }
}
