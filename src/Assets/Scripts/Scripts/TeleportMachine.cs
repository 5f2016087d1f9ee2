/*
 * Animates a teleport machine's appearance and shutdown, and exposes static hooks for hints and
 * the atom. Awake stores the component in a static field that the static methods read, and
 * OnDestroy clears it, so those methods need a live machine. Start holds the animator at speed 0
 * until the grid effect finishes, then plays the animation and wipes the ray in by raising _Mask
 * from 0 to 1 over 0.4 s. Close reverses the wipe and hides the ray. After a second it dissolves
 * the machine with grid-out settings copied from the GridOutRed resource, then disables its
 * renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TeleportMachine : MonoBehaviour
{
	public Renderer RayRenderer;
	public float AnimationTime = 1f;
	public MaterialTween RadioTweenIn;
	public MaterialTween RadioTweenOut;
	public AudioClip CloseSound;
	public WindowGUI NoEntryHint;
	public WindowGUI ProtectHint;
	/// <summary>
	/// Opens the no-entry window and shows the rotating sign 2 s later. After 3 more seconds it
	/// fades the sign over 0.5 s, and it finishes 1 s after that, 6 s in all for a caller that
	/// yields on it.
	/// </summary>
	public static IEnumerator ShowHints()
	{
		GUIManager.Instance.OpenWindow(instance.NoEntryHint);
		yield return new WaitForSeconds(2.0f);
		instance.RotatingNoEntry.SetActive(true);
		yield return new WaitForSeconds(3.0f);
		TweenAlpha.Begin(instance.RotatingNoEntry, 0.5f, 0f);
		yield return new WaitForSeconds(1f);
	}

	static TeleportMachine instance;

	public void Awake()
	{
		instance = this;
	}

	public void OnDestroy()
	{
		instance = null;
	}

	IEnumerator Start()
	{
		var animator = GetComponent<Animator>();
		animator.speed = 0f;
		RayRenderer.enabled = false;
		// The radio tween starts 1.5 s in, independent of the grid effect wait below.
		this.DelayAction(1.5f, () => {
			RadioTweenIn.enabled = true;
		});
		yield return new WaitForSeconds(GetComponent<GridEffect>().TotalTime());
		animator.speed = 1f;
		yield return new WaitForSeconds(AnimationTime);
		RayRenderer.enabled = true;
		var rnd = RayRenderer.GetComponent<Renderer>();
		var time = 0.4f;
		var t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			// The mask tracks elapsed time: after 0.2 s of a 0.4 s wipe it is 0.5.
			rnd.material.SetFloat("_Mask", t / time);
			yield return 0;
		}
		// The last loop step can overshoot past 1, so the mask is pinned to exactly 1 at the end.
		rnd.material.SetFloat("_Mask", 1 - 0f);
	}

	public static void DisableAtom() {
		instance.Atom.gameObject.SetActive(false);
	}

	public static void EnableAtom() {
		instance.Atom.gameObject.SetActive(true);
	}

	public static void ShowProtect() {
		GUIManager.Instance.OpenWindow(instance.ProtectHint);
	}

	public static void Close()
	{
		instance.StartCoroutine(instance.close());
	}
	
	IEnumerator close ()
	{
		var time = 0.4f;
		var t = 0f;
		var rnd = RayRenderer.GetComponent<Renderer>();

		RadioTweenOut.enabled = true;

		while (t < time)
		{
			t += Time.deltaTime;
			rnd.material.SetFloat("_Mask", 1 - t / time);
			yield return 0;
		}

		// 1 - t/time can drop below 0 on the last step, so the mask is pinned to 0 before the ray
		// is hidden.
		rnd.material.SetFloat("_Mask", 0f);
		RayRenderer.enabled = false;

		yield return new WaitForSeconds(1.0f);

		var goof = Resources.Load<GameObject>("GridOutRed").GetComponent<GridOutEffect>();
		var eff = gameObject.AddComponent<GridOutEffect>();
		eff.Effect = null;
		eff.GridOutMaterial = goof.GridOutMaterial;
		eff.GridOutTime = goof.GridOutTime;
		eff.GridInTime = goof.GridInTime;
		eff.GridDelay = goof.GridDelay;
		// The model fades out at twice the template's speed setting, i.e. it takes double the
		// template's ModelOutTime.
		eff.ModelOutTime = goof.ModelOutTime * 2;
		eff.Sound = goof.Sound;
		yield return StartCoroutine(eff.GridOut(transform));
		
		Extender.DisableRenderers(gameObject);
	}
}
