// The fonts that UILocalize swaps in for Hebrew and Arabic (Arkham titles become ArielBold, other text Ariel); one sits in the scene, else an empty one is made.
using UnityEngine;

public class FontCache : MonoBehaviour
{
    public Font Arkham;
    public Font Ariel;
    public Font ArielBold;
    static FontCache instance;

    public static FontCache Instance
    {
        get
        {
            if (!instance)
            {
                instance = new GameObject("FontCache").AddComponent<FontCache>();
            }
            return instance;
        }
    }

    public void Awake()
    {
        instance = this;
    }
}
