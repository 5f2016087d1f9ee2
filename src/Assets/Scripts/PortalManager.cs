/*
 * Awake stores the live component as the static Instance and OnDestroy clears it, so callers can
 * test Instance for null; the static portal methods are called through the class.
 */
using UnityEngine;

public class PortalManager : MonoBehaviour
{
    public static PortalManager Instance;

    private void Awake()
    {
        PortalManager.Instance = this;
    }

    private void OnDestroy()
    {
        PortalManager.Instance = null;
    }

    public static void StopAll()
    {
    }

    public static void OpenPortal()
    {
    }

    public static void ClosePortal()
    {
    }

    public static void ClosePortal(float time)
    {
    }
}
