using System.Collections.Generic;
using UnityEngine;

// Keeps one live copy per object name: a later copy destroys itself. The game destroys all of them
// and clears the list when a game ends (GameManager).
public class SingeltonObject : MonoBehaviour
{
    public static Dictionary<string, GameObject> SingeltonList = new Dictionary<string, GameObject>();

    public void Awake()
    {
        GameObject existing;
        if (SingeltonList.TryGetValue(name, out existing) && existing && existing != gameObject)
        {
            Destroy(gameObject);
            return;
        }
        SingeltonList[name] = gameObject;
    }

    public void OnDestroy()
    {
        GameObject registered;
        if (SingeltonList.TryGetValue(name, out registered) && registered == gameObject)
        {
            SingeltonList.Remove(name);
        }
    }
}
