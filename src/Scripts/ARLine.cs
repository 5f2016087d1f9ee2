using System.Collections;
using UnityEngine;

// The AR guide arrow shown when the player is too far from the board: it keeps pointing at From (the
// board) and fades its renderer in and out.
public class ARLine : MonoBehaviour
{
    const float FadeTime = 0.5f;

    public Transform From;
    public Renderer rndr;

    public void Update()
    {
        UpdateArrowDir();
    }

    public void UpdateArrowDir()
    {
        if (From)
        {
            transform.LookAt(From);
        }
    }

    public void FadeIn()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(0f, 1f, false));
    }

    public void FadeOut(bool hide)
    {
        StopAllCoroutines();
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Fade(1f, 0f, hide));
        }
    }

    IEnumerator Fade(float from, float to, bool hide)
    {
        for (float t = 0f; t < FadeTime; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, t / FadeTime));
            yield return null;
        }
        SetAlpha(to);
        if (hide)
        {
            rndr.enabled = false;
        }
    }

    void SetAlpha(float a)
    {
        Color c = rndr.material.color;
        c.a = a;
        rndr.material.color = c;
    }
}
