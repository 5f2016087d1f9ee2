/*
 * In arcade mode only, Awake thins out a set of parts by shuffling the child renderers and
 * destroying the objects of every one past the first Max. For example, six renderers with Max 3
 * leave three survivors chosen by the shuffle.
 */
using UnityEngine;

public class BodyPartsReducer : MonoBehaviour {
    public static int CurrentParts;
    public int Max = 3;
    public static int MaxParts = 10;
    int count = 0;
    // --------------------------------------------------------------------
    public void Awake() {
        if (!GameManager.Instance.IsArcade) {
            return;
        }

        Renderer[] rnds = GetComponentsInChildren<Renderer>();
        rnds.Shuffle();
        for (int i = 0; i < rnds.Length; i++) {
            if (i >= Max) {
                Destroy(rnds[i].gameObject);
            }
        }
    }
    // --------------------------------------------------------------------
    public void OnDestroy() {
        CurrentParts -= count;
    }
}
