/*
 * Slides a panel in and out by replaying one UITweener. Toggle flips the open flag and plays the
 * matching sound.
 */
using UnityEngine;

public class ForcesGUI : MonoBehaviour
{
    private bool open;
    public GameMessageGUI MessageBoxIG;
    public UITweener tweener;
    public AudioClip OpenSound;
    public AudioClip CloseSound;

    /// <summary>
    /// OnEnable runs before Start, so its fallback lookup fills tweener first.
    /// </summary>
    public void Start()
    {
        if (tweener == null)
        {
            tweener = GetComponent<UITweener>();
        }
    }

    void OnEnable()
    {
        if (tweener == null) tweener = GetComponent<UITweener>();
        // Samples the tween at time 0, so the panel starts at the tween's start pose each time it
        // is enabled.
        tweener.Sample(0, false);
    }

    public void Toggle()
    {
        if (open)
        {
            open = false;
            Extender.Play(CloseSound);
            Close();
        }
        else
        {
            open = true;
            Extender.Play(OpenSound);
            Open();
        }
    }

    public void Open()
    {
        Extender.ResetAndPlay(tweener);
    }

    public void Close()
    {
        Extender.ResetAndPlay(tweener, false);
    }
}
