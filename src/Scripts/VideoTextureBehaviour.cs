using UnityEngine;

// The AR camera-feed background: its renderer shows the camera image. Effects (TimeFreeze, PartyTime,
// TeleportEffect) swap the renderer's material for a tinted copy of the feed and call Restore to put
// the original material back. `back` is the background plane behind it.
public class VideoTextureBehaviour : MonoBehaviour
{
    public static VideoTextureBehaviour instance;

    public GameObject back;

    Material original;

    public void Awake()
    {
        instance = this;
        Renderer rndr = GetComponent<Renderer>();
        if (rndr)
        {
            original = rndr.material;
        }
    }

    public void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static Texture Texture()
    {
        if (instance == null || instance.original == null)
        {
            return null;
        }
        return instance.original.mainTexture;
    }

    public static void Restore()
    {
        if (instance == null || instance.original == null)
        {
            return;
        }
        instance.GetComponent<Renderer>().material = instance.original;
    }
}
