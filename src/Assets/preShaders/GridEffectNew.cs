/*
 * Applies a grid effect by switching a model's materials to masked blend shaders that carry the
 * grid texture as an overlay. StartGrinIn prepares the materials once, and Grid tweens their _Mask
 * from 0 to 1, or from 1 to 0 when Reverse is set; particle, shadow and particle-system renderers
 * are faded with tweens instead. Without a Creature, Start runs setup and the sequence. With one,
 * both wait for its OnWakeUp event. Because Awake runs when the component is added and Start runs
 * later, fields a caller sets right after AddComponent are already in place when setup begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GridEffectNew : MonoBehaviour {

    public float GridInTime = 1.5f;
    public float ModelInTime = 1f;
    public float GridOutTime = 0.5f;
    public float Delay;
    public Vector2 gridScaler = Vector2.one;
    public AudioClip Sound;
    public float Volume = 1;
    public bool Reverse;
    public bool TwoPass;
    public Material material;
    public int renderQueue = -1;
    Creature creature;
    Renderer[] rnds;
    Material gridMat;
    Dictionary<Renderer, Material[]> dic;
    Dictionary<Renderer, string> dicTags;
    Material[] allMats;
    bool runGridIn;
    bool started = false;
    List<UVMover> uvMovers = new List<UVMover>();
    public void Awake() {
        creature = gameObject.GetComponent<Creature>();
        // Zeroed on every Awake; callers that want a grid-out time, such as BodyPartsExplosion,
        // assign it after adding the component.
        GridOutTime = 0;
        started = false;
    }
    public void Start() {
        if (creature == null) {
            var val = 0f;
            StartGrinIn(ref val);
            StartCoroutine(Grid());
        } else {
            creature.OnWakeUp += StartGrinIn;
        }
    }
    /// <summary>
    /// Clears the guard so StartGrinIn can prepare the materials again on its next call.
    /// </summary>
    public void Reset() {
        started = false;
    }
    public float TotalTime() {
        // For example, GridInTime 1.5, Delay 0, ModelInTime 1 and GridOutTime 0.5 give 3 seconds;
        // Grid spends this whole span on a single mask tween after the Delay wait.
        return GridInTime + Delay + ModelInTime + GridOutTime;
    }
    public void StartGrinIn(ref float colliderTime) {
        // Repeated wake-ups do nothing until Reset is called, so materials are never wrapped
        // twice.
        if (started) return;
        started = true;
        if (Sound) {
            Sound.Play(Volume, 0, 1);
        }
        colliderTime += TotalTime();
        if (material==null) {
            // Without an assigned material, the shared resource is used directly; it is only read
            // here, never modified.
            gridMat = Resources.Load("GridMat") as Material;
        } else {
            gridMat = material;
        }
        rnds = GetComponentsInChildren<Renderer>();
        dic = new Dictionary<Renderer, Material[]>();
        dicTags = new Dictionary<Renderer, string>();
        int count = 0;
        // Sorts renderers into groups. Shadow and Particle renderers are only faded.
        // ParticleNoGrid renderers are ignored. Untagged particle systems fade out over half the
        // time. Only the remaining renderers get grid materials and are recorded in dic.
        for (int i = 0; i < rnds.Length; i++) {
            if ((rnds[i].tag == "Shadow") || (rnds[i].tag == "Particle")) {
                if ((Reverse) && (rnds[i].tag == "Particle")) {
                    if (rnds[i].GetComponent<ParticleSystem>()) {
                        var pht = rnds[i].gameObject.AddComponent<ParticleHideTween>();
                        // Particle-system renderers fade out over half the total time in Reverse
                        // mode.
                        pht.time = TotalTime() / 2;
                    } else if ((rnds[i].material != null) && (rnds[i].material.HasColor("_Color"))) {
                        iTween.ColorTo(rnds[i].gameObject, iTween.Hash("a", 0, "namedcolorvalue", rnds[i].material.MainColorProperty("_Color"), "time", TotalTime() / 2, "includechildren", false));
                    }
                } else if ((!Reverse) && (rnds[i].tag == "Particle") && (!rnds[i].GetComponent<ParticleSystem>())) {
                    if ((rnds[i].material != null) && (rnds[i].material.HasColor("_Color"))) {
                        // Outside Reverse, a non-system Particle renderer starts fully transparent
                        // and tweens back to its own alpha, so it appears along with the model.
                        var col = rnds[i].material.MainColor("_Color");
                        var alph = col.a;
                        col.a = 0;
                        rnds[i].material.SetMainColor(col, "_Color");
                        iTween.ColorTo(rnds[i].gameObject, iTween.Hash("a", alph, "namedcolorvalue", rnds[i].material.MainColorProperty("_Color"), "time", TotalTime() / 2, "includechildren", false));   
                    }
                }
                if (rnds[i].tag == "Shadow" && Reverse ) {
                    // In Reverse, shadows fade out over the full effect time instead of half.
                    iTween.ColorTo(rnds[i].gameObject, iTween.Hash("a", 0, "namedcolorvalue", rnds[i].material.MainColorProperty("_Color"), "time", TotalTime(), "includechildren", false));
                }
                rnds[i] = null;
                
            } else if (rnds[i].tag == "ParticleNoGrid") {
                rnds[i] = null;
            } else if (rnds[i].GetComponent<ParticleSystem>()) {
                if ((rnds[i].material != null) && (rnds[i].material.HasColor("_Color"))) {
                    // Untagged particle systems fade out over half the total time in either mode.
                    iTween.ColorTo(rnds[i].gameObject, iTween.Hash("a", 0, "namedcolorvalue", rnds[i].material.MainColorProperty("_Color"), "time", TotalTime() / 2, "includechildren", false));
                }
                rnds[i] = null;
            } else {
                dic.Add(rnds[i], rnds[i].materials);
                rnds[i].enabled = true;
                count += rnds[i].materials.Length;
            }
        }
        // Sized for every material of the grid renderers, but diamond and depth materials are
        // never stored, so trailing slots stay null; both tween loops skip them.
        allMats = new Material[count];
        count = 0;

        var specShader = ShaderCache.Find("Mobile/Circle Masked Blend Bumped Specular");
        var diffShader = ShaderCache.Find("Mobile/Circle Masked Blend Bumped Diffuse");
        // TwoPass swaps in the TwoPass variants of both shaders.
        if (TwoPass) {
            specShader = ShaderCache.Find("Mobile/Circle Masked Blend Bumped Specular TwoPass");
            diffShader = ShaderCache.Find("Mobile/Circle Masked Blend Bumped Diffuse TwoPass");
        }
        foreach (var r in rnds) {
            if (!r) {
                continue;
            }
            if (Reverse) {
                // In Reverse, each grid renderer's tag is saved and replaced with ParticleNoGrid,
                // so a later GridEffectNew on this hierarchy skips it; ReturnTags puts the saved
                // tags back.
                dicTags.Add(r, r.tag);
                r.tag = "ParticleNoGrid";
            }
            var mats = new Material[r.materials.Length];
            for (int i = 0; i < mats.Length; i++) {
                mats[i] = r.materials[i];
                var name = mats[i].shader.name.ToLower();
                if (name.Contains("diamond")) {
                    // Diamond materials are copied onto the diffuse mask shader with mask and
                    // fader at 0 but are not added to allMats, so no tween ever changes them.
                    mats[i] = new Material(mats[i]);
                    mats[i].shader = diffShader;
                    mats[i].SetFloat("_Mask", 0);
                    mats[i].SetFloat("_Fader", 0);
                } else if (name.Contains("depth")) {
                    // Materials whose shader name contains "depth" keep their original material
                    // unchanged.
                    continue;
                } else{
                    if (name.Contains("specular")) {
                        mats[i] = new Material(mats[i]);
                        mats[i].shader = specShader;
                    } else {
                        mats[i] = new Material(mats[i]);
                        mats[i].shader = diffShader;
                    }
                    if (!r.materials[i].HasColor("_Color") && mats[i].HasColor("_Color")) {
                        mats[i].color = Color.white;
                    }
                    mats[i].SetFloat("_Mask", 0);
                    mats[i].SetFloat("_Fader", 0.2f);
                    // The grid comes in as an overlay texture, tint and tiling on each copied
                    // material rather than as an extra material slot; the overlay tint's alpha is
                    // forced to 1.
                    mats[i].SetTexture("_MainTexOver", gridMat.mainTexture);
                    var color = gridMat.color;
                    color.a = 1;
                    mats[i].SetColor("_ColorOver", color);
                    mats[i].SetTextureScale("_MainTexOver", gridMat.mainTextureScale);
                    // The default of -1 makes the material use its shader's render queue.
                    mats[i].renderQueue = renderQueue;
                    // Each overlay material gets its own UVMover on the renderer's object,
                    // scrolling the _MainTexOver texture.
                    var uv = r.gameObject.AddComponent<UVMover>();
                    uv.TargetMat = mats[i];
                    uv.Speed = new Vector2(0.3f, 0.5f);
                    uv.TargetTexture = "_MainTexOver";
                    uvMovers.Add(uv);
                    allMats[count++] = mats[i];
                }

            }
            r.materials = mats;
        }
        if (creature != null) {
            // The creature path starts the sequence here, since Start only starts it when there is
            // no creature.
            StartCoroutine(Grid());
        }
    }
    public void ReturnTags() {
        foreach (var del in dicTags) {
            var r = del.Key;
            r.tag = del.Value;
        }
    }
    /// <summary>
    /// Copies the recorded original shaders back onto each renderer's current materials. A leading
    /// extra slot is first dropped with Remove(0) when the array lengths differ.
    /// </summary>
    public void ReturnMats() {
        foreach (var del in dic) {
            var mats = del.Value;
            var r = del.Key;
            Material[] newMat = r.materials;
            if (newMat.Length != mats.Length) {
                newMat = newMat.Remove(0);
            }
            for (int i = 0; i < mats.Length; i++) {
                newMat[i].shader = mats[i].shader;
            }
            r.materials = newMat;
        }
    }
    public void OnDestroy() {
        if (dic != null) {
            // In Reverse the masked materials are left in place.
            if (!Reverse) {
                ReturnMats();
            }
            foreach (var u in uvMovers) {
                Destroy(u);
            }
            uvMovers.Clear();
        }
    }
    /// <summary>
    /// Reverse shows every stored material fully at once, waits Delay, calls DestoryShaodw on each
    /// child PShadow, then masks the materials out over TotalTime. The forward path waits Delay and
    /// masks them in. Either way the sequence lasts Delay plus TotalTime and ends by calling
    /// OnDestroy.
    /// </summary>
    public IEnumerator Grid() {
        if (Reverse) {
            for (int i=0;i<allMats.Length;i++) {
                if (allMats[i]) {
                    allMats[i].SetFloat("_Mask", 1);
                }
            }
            yield return new WaitForSeconds(Delay);
            foreach(var s in GetComponentsInChildren<PShadow>()) {
                s.DestoryShaodw();
            }
            yield return StartCoroutine(TweenMaskGrid(TotalTime(), 1, 0));
        } else {
            yield return new WaitForSeconds(Delay);
            yield return StartCoroutine(TweenMaskGrid(TotalTime(), 0, 1));
        }
        OnDestroy();
    }
    /// <summary>
    /// Tweens _Mask on allMats, not on the grid material. The loop advances by frame time, and the
    /// target is set afterwards because the loop stops before t/time reaches 1. If time is zero or
    /// less the loop is skipped and the target is applied at once.
    /// </summary>
    public IEnumerator TweenMaskGrid(float time, float from, float to) {
        float t = 0;
        while (t < time) {
            for (int i=0;i<allMats.Length;i++) {
                if (allMats[i]) {
                    allMats[i].SetFloat("_Mask", Mathf.Lerp(from, to, t / time));
                }
            }
            t += Time.deltaTime;
            yield return 0;
        }
        for (int i = 0; i < allMats.Length; i++) {
            if (allMats[i]) {
                allMats[i].SetFloat("_Mask", to);
            }
        }
    }
}
