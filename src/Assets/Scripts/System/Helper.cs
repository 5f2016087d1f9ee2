/*
 * Lazily creates a GameObject named Helper carrying this component on first access to Instance,
 * and creates a new one if the previous one was destroyed.
 */
using UnityEngine;

public class Helper : MonoBehaviour
{

    private static Helper helper;
    public static Helper Instance
    {
        get
        {
            if (helper == null || !helper)
            {
                helper = new GameObject("Helper").AddComponent<Helper>();
            }
            return helper;
        }
    }

    public Helper()
    {
    }
}
