/*
 * Caches this object's UIPanel when it wakes.
 */
using UnityEngine;

public class FreeGemHint : MonoBehaviour
{
    private UIPanel widget;

    public void Awake()
    {
        widget = GetComponent<UIPanel>();
    }

    public void Update()
    {
        
    }
}
