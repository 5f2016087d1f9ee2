using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// The game's helpers: delayed actions, pooled sounds, NGUI tween shortcuts, vector/colour/material helpers, collections.
public static class Extender
{
    // Global delays run on the Helper object, kept across scene loads, so they outlive the caller.
    static MonoBehaviour Runner
    {
        get
        {
            Helper helper = Helper.Instance;
            Object.DontDestroyOnLoad(helper.gameObject);
            return helper;
        }
    }

    static IEnumerator Delayed(float delay, bool unscaled, Action action)
    {
        if (unscaled)
        {
            float end = Time.unscaledTime + delay;
            while (Time.unscaledTime < end)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }
        action();
    }

    static IEnumerator Frames(int frames, Action action)
    {
        for (; frames > 0; frames--)
        {
            yield return null;
        }
        action();
    }

    static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    // Delays on scaled time, run by the caller: they stop when it is disabled or destroyed.
    public static Coroutine DelayAction(this MonoBehaviour host, float delay, Action action)
    {
        return host.StartCoroutine(Delayed(delay, false, action));
    }

    public static Coroutine DelayAction<T>(this MonoBehaviour host, float delay, Action<T> action, T arg)
    {
        return host.StartCoroutine(Delayed(delay, false, () => action(arg)));
    }

    // Unscaled variants keep running while the game is paused (Time.timeScale = 0).
    public static Coroutine DelayActionUnscaled(this MonoBehaviour host, float delay, Action action)
    {
        return host.StartCoroutine(Delayed(delay, true, action));
    }

    // Global variants ignore the host (a MonoBehaviour or GameObject) and run even after it is gone.
    public static Coroutine GlobalDelayAction(this Object host, float delay, Action action)
    {
        return Runner.StartCoroutine(Delayed(delay, false, action));
    }

    public static Coroutine GlobalDelayActionUnscaled(this Object host, float delay, Action action)
    {
        return Runner.StartCoroutine(Delayed(delay, true, action));
    }

    public static Coroutine GlobalDelayActionUnscaled<T>(this Object host, float delay, Action<T> action, T arg)
    {
        return Runner.StartCoroutine(Delayed(delay, true, () => action(arg)));
    }

    public static Coroutine DelayFrame(this MonoBehaviour host, Action action)
    {
        return host.StartCoroutine(Frames(1, action));
    }

    public static Coroutine DelayFrame(this MonoBehaviour host, int frames, Action action)
    {
        return host.StartCoroutine(Frames(frames, action));
    }

    public static Coroutine GlobalDelayFrame(this Object host, int frames, Action action)
    {
        return Runner.StartCoroutine(Frames(frames, action));
    }

    // Runs the routine to its end, then the callback.
    public static Coroutine CoroutineAction(this MonoBehaviour host, IEnumerator routine, Action done)
    {
        return host.StartCoroutine(Then(routine, done));
    }

    // Fades the alpha of the object's own renderers (self) and/or of its children's, then calls done.
    public static IEnumerator Fade(GameObject go, float time, float from, float to, bool self, bool children, Action done = null)
    {
        List<Renderer> renderers = new List<Renderer>();
        if (self)
        {
            renderers.AddRange(go.GetComponents<Renderer>());
        }
        if (children)
        {
            foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
            {
                if (r.gameObject != go)
                {
                    renderers.Add(r);
                }
            }
        }
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            SetAlpha(renderers, Mathf.Lerp(from, to, t / time));
            yield return null;
            if (!go)
            {
                yield break;
            }
        }
        SetAlpha(renderers, to);
        if (done != null)
        {
            done();
        }
    }

    static void SetAlpha(List<Renderer> renderers, float alpha)
    {
        foreach (Renderer r in renderers)
        {
            if (r)
            {
                foreach (Material m in r.materials)
                {
                    if (m.HasColor("_Color"))
                    {
                        m.SetMainColor(m.MainColor("_Color").WithAlpha(alpha), "_Color");
                    }
                }
            }
        }
    }

    // Sounds go through the game's AudioPool (created on demand); a missing clip plays nothing.
    static AudioPool Pool
    {
        get
        {
            if (AudioPool.instance == null)
            {
                new GameObject("AudioPool").AddComponent<AudioPool>();
            }
            return AudioPool.instance;
        }
    }

    public static AudioSource Play(this AudioClip clip, float volume = 1f, float delay = 0f, float pitch = 1f)
    {
        return clip ? Pool.Play(clip, volume, delay, pitch) : null;
    }

    public static AudioSource Play(this AudioSource source, AudioClip clip, float delay = 0f)
    {
        source.clip = clip;
        source.PlayDelayed(delay);
        return source;
    }

    // Plays the clip unless `max` copies of it already play (then the newest restarts); a delay is waited out first.
    public static AudioSource PlayMax(this AudioClip clip, int max = 1, float volume = 1f, float delay = 0f, float pitch = 1f)
    {
        if (!clip)
        {
            return null;
        }
        if (delay > 0)
        {
            Pool.GlobalDelayAction(delay, () => Pool.PlayMax(clip, max, volume, 0f, pitch));
            return null;
        }
        return Pool.PlayMax(clip, max, volume, 0f, pitch);
    }

    // Fades the volume out, stops, and restores the volume for the next play.
    public static void FadeOut(this AudioSource source, float time)
    {
        Runner.StartCoroutine(FadingOut(source, time));
    }

    static IEnumerator FadingOut(AudioSource source, float time)
    {
        float volume = source.volume;
        for (float t = 0; t < time && source; t += Time.unscaledDeltaTime)
        {
            source.volume = volume * (1f - t / time);
            yield return null;
        }
        if (source)
        {
            source.Stop();
            source.volume = volume;
        }
    }

    // reset: start from the beginning of the direction played; restartEnded: also start over when it had finished.
    public static void ResetAndPlay(this UITweener tween, bool forward = true, bool reset = true, bool restartEnded = false)
    {
        if (reset || (restartEnded && !tween.enabled))
        {
            tween.tweenFactor = forward ? 0f : 1f;
            tween.Sample(tween.tweenFactor, false);
        }
        tween.Play(forward);
    }

    // Puts the tween at the beginning of the direction and leaves it stopped there.
    public static void ResetAndPause(this UITweener tween, bool forward = true)
    {
        tween.tweenFactor = forward ? 0f : 1f;
        tween.Sample(tween.tweenFactor, false);
        tween.enabled = false;
    }

    public static void TweenPlay(this GameObject go, bool forward)
    {
        foreach (UITweener tween in go.GetComponentsInChildren<UITweener>())
        {
            tween.Play(forward);
        }
    }

    // Adds its own alpha tween, so several can be queued on one object with different delays.
    public static void TweenAlphaGUI(this GameObject go, float duration, float from, float to, float delay)
    {
        TweenAlpha tween = go.AddComponent<TweenAlpha>();
        tween.from = from;
        tween.to = to;
        tween.duration = duration;
        tween.delay = delay;
        tween.PlayForward();
    }

    public static void ForeachChild(this GameObject go, Action<GameObject> action)
    {
        foreach (Transform child in go.transform)
        {
            action(child.gameObject);
            child.gameObject.ForeachChild(action);
        }
    }

    // worldPositionStays false keeps the prefab's local position, rotation and scale under the new parent.
    public static T InstantiateChild<T>(this MonoBehaviour host, T prefab, Transform parent, bool worldPositionStays = false) where T : Object
    {
        return Object.Instantiate(prefab, parent, worldPositionStays);
    }

    public static void DestroyComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component)
        {
            Object.Destroy(component);
        }
    }

    public static void DisableRenderers(this GameObject go)
    {
        SetRenderers(go, false);
    }

    public static void EnableRenderers(this GameObject go)
    {
        SetRenderers(go, true);
    }

    public static void DisableRenderers(this Component c)
    {
        SetRenderers(c.gameObject, false);
    }

    public static void EnableRenderers(this Component c)
    {
        SetRenderers(c.gameObject, true);
    }

    static void SetRenderers(GameObject go, bool on)
    {
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = on;
        }
    }

    public static void SetLayerRecursive(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayerRecursive(layer);
        }
    }

    // The main colour property: the one asked for, or the particle shaders' "_TintColor".
    public static string MainColorProperty(this Material m, string property)
    {
        return !m.HasProperty(property) && m.HasProperty("_TintColor") ? "_TintColor" : property;
    }

    public static bool HasColor(this Material m, string property)
    {
        return m.HasProperty(m.MainColorProperty(property));
    }

    public static Color MainColor(this Material m, string property)
    {
        return m.HasColor(property) ? m.GetColor(m.MainColorProperty(property)) : Color.white;
    }

    public static void SetMainColor(this Material m, Color color, string property)
    {
        if (m.HasColor(property))
        {
            m.SetColor(m.MainColorProperty(property), color);
        }
    }

    public static float GetFloat(this Material m, string property, float defaultValue)
    {
        return m.HasProperty(property) ? m.GetFloat(property) : defaultValue;
    }

    public static Color WithAlpha(this Color c, float alpha)
    {
        c.a = alpha;
        return c;
    }

    public static Vector3 ZeroY(this Vector3 v)
    {
        v.y = 0;
        return v;
    }

    public static Vector3 WithX(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 WithY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 WithZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    // Narrows the field of view of a projection matrix by the factor (fov / multiply), keeping the aspect.
    public static Matrix4x4 MultiplyFov(this Matrix4x4 m, float multiply)
    {
        float scale = 1f / (float)Math.Tan(Math.Atan(1.0 / m.m11) / multiply) / m.m11;
        m.m00 *= scale;
        m.m11 *= scale;
        return m;
    }

    // Scales the keys so the curve ends at time x and peaks at value y (NaN leaves that axis).
    public static AnimationCurve Reshape(this AnimationCurve curve, float x, float y)
    {
        Keyframe[] keys = curve.keys;
        if (keys.Length == 0)
        {
            return curve;
        }
        float maxX = keys[keys.Length - 1].time, maxY = 0;
        foreach (Keyframe k in keys)
        {
            maxY = Mathf.Max(maxY, Mathf.Abs(k.value));
        }
        float sx = float.IsNaN(x) || maxX == 0 ? 1 : x / maxX;
        float sy = float.IsNaN(y) || maxY == 0 ? 1 : y / maxY;
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i].time *= sx;
            keys[i].value *= sy;
            keys[i].inTangent *= sy / sx;
            keys[i].outTangent *= sy / sx;
        }
        curve.keys = keys;
        return curve;
    }

    public static AnimationCurve ReshapeX(this AnimationCurve curve, float x)
    {
        return curve.Reshape(x, float.NaN);
    }

    public static AnimationCurve ReshapeY(this AnimationCurve curve, float y)
    {
        return curve.Reshape(float.NaN, y);
    }

    public static bool Share(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    // NGUI draws left to right: in a right-to-left language, text holding Hebrew or Arabic letters is reversed.
    public static string RTLFix(this string s)
    {
        if (Localization.isRTL && s != null)
        {
            foreach (char c in s)
            {
                if (c >= '\u0590' && c <= '\u06FF')
                {
                    char[] chars = s.ToCharArray();
                    Array.Reverse(chars);
                    return new string(chars);
                }
            }
        }
        return s;
    }

    public static string RemoveWhiteSpace(this string s)
    {
        return string.Concat(s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
    }

    public static int Count(string s, char c)
    {
        int n = 0;
        foreach (char ch in s)
        {
            if (ch == c)
            {
                n++;
            }
        }
        return n;
    }

    public static int RandomSign()
    {
        return UnityEngine.Random.value < 0.5f ? -1 : 1;
    }

    // Wraps value into [min, max) (slice indices around a circle).
    public static int CircularClamp(int value, int min, int max)
    {
        int range = max - min;
        return min + ((value - min) % range + range) % range;
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static void Foreach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (T item in items)
        {
            action(item);
        }
    }

    public static T[] Remove<T>(this T[] array, int index)
    {
        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(array, index + 1, result, index, array.Length - index - 1);
        return result;
    }

    public static V TryGetValue<K, V>(Dictionary<K, V> dictionary, K key, V defaultValue)
    {
        V value;
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }
}
