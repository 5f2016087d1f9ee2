/*
 * Builds a grid reveal on a model's renderers. Each renderer gets a scrolling grid material in a
 * new first slot, and its other materials become masked copies. GridIn then fades and masks the
 * grid in, unmasks the model's copies, masks the grid out, and finally restores the original
 * shaders. Without a Creature, setup runs in Awake and the sequence starts in Start. With a
 * Creature, setup and sequence both wait for its OnWakeUp event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GridEffect : MonoBehaviour {
    public float GridInTime = 1.5f;
    public float ModelInTime = 1f;
    public float GridOutTime = 0.5f;
    public float GridDelay;
    public Vector2 gridScaler = Vector2.one;
    public AudioClip Sound;
    public float Volume = 1;
    Creature creature;
    Renderer[] rnds;
    Material gridMat;
    Dictionary<Renderer, Material[]> dic;
    Material[] allMats;
    bool runGridIn;
    List<UVMover> uvMovers = new List<UVMover>();
    public void Awake() {
        creature = gameObject.GetComponent<Creature>();
        // This overrides any value set in the inspector, so the grid-out step lasts zero seconds
        // unless GridOutTime is changed after Awake.
        GridOutTime = 0;
        if (creature == null) {
            // No caller is waiting for a collider time here, so a throwaway accumulator is passed.
            var val = 0f;
            StartGrinIn(ref val);
        }
    }
    public void Start() {
        if (creature == null) {
            StartCoroutine(GridIn());
        } else {
            creature.OnWakeUp += StartGrinIn;
        }
    }
    public float TotalTime() {
        // With the defaults and GridOutTime zeroed in Awake, this gives 1.5 + 0 + 1 + 0 = 2.5
        // seconds.
        return GridInTime + GridDelay + ModelInTime + GridOutTime;
    }
    /// <summary>
    /// Adds the effect's total time to the caller's colliderTime and prepares the materials.
    /// Renderers tagged Shadow or Particle are left alone. Every other renderer's original
    /// materials are stored in dic so OnDestroy can restore their shaders.
    /// </summary>
    public void StartGrinIn(ref float colliderTime) {
        if (Sound) {
            Sound.Play(Volume, 0, 1);
        }
        colliderTime += TotalTime();
        rnds = GetComponentsInChildren<Renderer>();
        // The resource is cloned so tiling, colour and mask changes stay on this object's grid and
        // leave the loaded asset untouched.
        gridMat = Instantiate(Resources.Load("GridMat")) as Material;
        // Scales the existing tiling per axis; for example, a base tiling of (2, 2) with
        // gridScaler (0.5, 3) becomes (1, 6).
        gridMat.mainTextureScale = new Vector2(gridScaler.x * gridMat.mainTextureScale.x, gridScaler.y * gridMat.mainTextureScale.y);
        dic = new Dictionary<Renderer, Material[]>();
        int count = 0;
        for (int i = 0; i < rnds.Length; i++) {
            if ((rnds[i].tag == "Shadow") || (rnds[i].tag == "Particle")) {
                // Nulled entries are skipped in the second pass. The count of their materials is
                // not included in allMats.
                rnds[i] = null;
            } else {
                dic.Add(rnds[i], rnds[i].materials);
                rnds[i].enabled = true;
                count += rnds[i].materials.Length;
            }
        }
        // allMats is sized for every original material, but diamond materials are never stored, so
        // some trailing slots stay null. This is why TweenMaskMats checks each entry.
        allMats = new Material[count];
        count = 0;
        var specShader = ShaderCache.Find("Mobile/Circle Masked Bumped Specular");
        var diffShader = ShaderCache.Find("Mobile/Circle Masked Bumped Diffuse");
        foreach (var r in rnds) {
            if (!r) {
                continue;
            }
            // One extra slot so the shared grid material sits first, followed by copies of the
            // renderer's own materials.
            var mats = new Material[r.materials.Length + 1];
            mats[0] = gridMat;
            // Every grid renderer adds its own UVMover to this object, and all of them scroll the
            // same gridMat.
            var uv = gameObject.AddComponent<UVMover>();
            uv.TargetMat = mats[0];
            uv.Speed = new Vector2(0.3f, 0.5f);
            uvMovers.Add(uv);
            for (int i = 1; i < mats.Length; i++) {
                mats[i] = r.materials[i - 1];
                if (mats[i].shader.name.ToLower().Contains("diamond")) {
                    // Materials whose shader name contains "diamond" are kept as they are and take
                    // no part in the mask tween.
                    continue;
                } else {
                    if (mats[i].shader.name.ToLower().Contains("specular")) {
                        mats[i] = new Material(mats[i]);
                        mats[i].shader = specShader;
                    } else {
                        mats[i] = new Material(mats[i]);
                        mats[i].shader = diffShader;
                    }
                    // A shader swap can introduce a _Color the original material lacked; setting
                    // it to white avoids tinting the copy.
                    if (!r.materials[i-1].HasColor("_Color") && mats[i].HasColor("_Color")) {
                        mats[i].color = Color.white;
                    }
                    // Mask starts at 0; GridIn later tweens it to 1 through TweenMaskMats.
                    mats[i].SetFloat("_Mask", 0);
                    mats[i].SetFloat("_Fader", 0.1f);
                    allMats[count++] = mats[i];
                }
            }
            r.materials = mats;
        }
        var gridColor = gridMat.color;
        gridColor.a = 1;
        gridMat.color = gridColor;
        // The creature path starts the sequence here, because Start only starts it when there is
        // no creature.
        if (creature != null) {
            StartCoroutine(GridIn());
        }
    }
    /// <summary>
    /// Restores the shaders on every recorded renderer and removes the UV movers. GridIn calls this
    /// directly at its end, and Unity also calls it when the component is destroyed.
    /// </summary>
    public void OnDestroy() {
        if (dic != null) {
            foreach (var del in dic) {
                var mats = del.Value;
                var r = del.Key;
                Material[] newMat = r.materials;
                if (newMat.Length != mats.Length) {
                    // If the leading grid slot is still present, the array is one longer than the
                    // originals; Remove(0) is applied so the indices line up again.
                    newMat = newMat.Remove(0);
                }
                for (int i = 0; i < mats.Length; i++) {
                    // Only the shaders are copied back onto the current materials; their other
                    // properties, such as _Mask, keep the values set during the effect.
                    newMat[i].shader = mats[i].shader;
                }
                r.materials = newMat;
            }
            foreach(var u in uvMovers) {
                Destroy(u);
            }
            uvMovers.Clear();
        }
    }
    public IEnumerator GridIn() {
        // The alpha fade is started without waiting on it, so it runs alongside the first 0.2
        // seconds of the grid mask tween.
        StartCoroutine(TweenAlphaGrid(0.2f, gridMat, 0, 1));
        yield return StartCoroutine(TweenMaskGrid(GridInTime, gridMat, 0, 1));
        yield return new WaitForSeconds(GridDelay);
        yield return StartCoroutine(TweenMaskMats(ModelInTime, allMats, 0, 1));
        // With GridOutTime at zero this tween sets the mask to 0 at once.
        yield return StartCoroutine(TweenMaskGrid(GridOutTime, gridMat, 1, 0));
        OnDestroy();
    }
    public IEnumerator TweenAlphaGrid(float time, Material mat, float from, float to) {
        float t = 0;
        var clr = mat.color;
        clr.a = from;
        // Linear tween of the colour alpha, advanced by the frame time. For example, with time 0.2
        // the alpha is near halfway after about 0.1 seconds. If time is zero or less the loop is
        // skipped, which avoids dividing by zero.
        while (t < time) {
            clr.a = Mathf.Lerp(from, to, t / time);
            mat.color = clr;
            t += Time.deltaTime;
            yield return 0;
        }
        // The loop exits before t/time reaches 1, so the exact target is set afterwards.
        clr.a = to;
        mat.color = clr;
    }
    public IEnumerator TweenTilingGrid(float time, Material mat, float from, float to) {
        float t = 0;
        while (t < time) {
            // The same lerped value is used for both axes, so this always gives uniform tiling.
            mat.mainTextureScale = new Vector2(Mathf.Lerp(from, to, t / time), Mathf.Lerp(from, to, t / time));
            t += Time.deltaTime;
            yield return 0;
        }
        mat.mainTextureScale = new Vector2(to, to);
    }
    public IEnumerator TweenMaskGrid(float time, Material mat, float from, float to) {
        float t = 0;
        while (t < time) {
            // Drives the shader's _Mask value linearly; the value after the loop makes sure the
            // tween ends exactly on the target.
            mat.SetFloat("_Mask", Mathf.Lerp(from, to, t / time));
            t += Time.deltaTime;
            yield return 0;
        }
        mat.SetFloat("_Mask", to);
    }
    public IEnumerator TweenMaskMats(float time, Material[] mats, float from, float to) {
        float t = 0;
        while (t < time) {
            foreach (var mat in mats) {
                // Entries left null, such as the slots of skipped diamond materials, are passed
                // over.
                if (mat) {
                    mat.SetFloat("_Mask", Mathf.Lerp(from, to, t / time));
                }
            }
            t += Time.deltaTime;
            yield return 0;
        }
        foreach (var mat in mats) {
            if (mat) {
                mat.SetFloat("_Mask", to);
            }
        }
    }
}
