/*
 * Picks up and throws objects while isGravityOn toggles. When on, Update keeps a camera-parented
 * particle and pull sound running, and tries to catch the crosshair's target if nothing is held.
 * FixedUpdate then steers the held body toward a point ahead of the player. When it turns off, the
 * push sound plays and the object is thrown. Fade coroutines lower and restore renderer alpha.
 * Held body, throwable, creature and renderer arrays are shared across these calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class WeaponGravity : MonoBehaviour {


	[HideInInspector]
	public Rigidbody objectHeld;

	[HideInInspector]
	public bool isGravityOn;

	public AudioSource soundPull;
	public AudioClip soundPush;

	public float distanceToHold = 3;

	public float maxPullVelocity = 10;

	private bool originalGravity;

	public bool shouldTransparent = true;
	public float transparency = 0.5f;
	public float transparencyFadeTime = 1;
	private float[] rendersAlpha;
	private Renderer[] renders;
	private Creature creature;
	private IThrowable throwable;

  	public void FixedUpdate() {
    
      	if (objectHeld != null) {
        	Vector3 holdPostion = Player.Instance.transform.position + Player.Instance.transform.forward * distanceToHold;

			// Shifts the hold point by the height gap between the creature's center and its body
			// along the player's up.
			holdPostion -= (creature.center.position.y - objectHeld.transform.position.y) * Player.Instance.transform.up;

          	Vector3 diff = holdPostion - objectHeld.position;
          
    		// The velocity is ten times the gap, so the body closes in quickly and slows as it
    		// arrives.
    		objectHeld.GetComponent<Rigidbody>().velocity = (holdPostion - objectHeld.position) * 10;    
        }
  	}


	public void TryCatchObject() {
		// Only targets with an IThrowable are caught. The original gravity and position are kept
		// for ThrowObject.
		if (Crosshair.TargetEnemy) {
			throwable = Crosshair.TargetEnemy.GetComponent<IThrowable>();
			if (throwable == null) return;
			throwable.GotPickedUp();

			Rigidbody rBody = Crosshair.TargetEnemy.GetComponentInChildren<Rigidbody>();
			if (rBody) {
				originalGravity = rBody.useGravity;
				objectOriginalPosition = rBody.position;

				rBody.useGravity = false;
				rBody.velocity = Vector3.zero;

				creature = rBody.gameObject.GetComponent<Creature>();

				objectHeld = rBody;
				if (shouldTransparent) StartCoroutine (FadeObject ());
			}
		}
	}


	public IEnumerator FadeObject() {
		// Stores the starting alpha of each renderer with _Color, then lerps toward transparency
		// over transparencyFadeTime. Accessing material gives each renderer its own material
		// instance.
		renders = objectHeld.gameObject.GetComponentsInChildren<Renderer>();

		rendersAlpha = new float[renders.Length];

		for (int i = 0; i < renders.Length; i ++) {

			Renderer r = renders[i];

			if (r.material.HasProperty("_Color")) {
				rendersAlpha[i] = r.material.color.a;
			}
		}

		float t = 0;
		while (t < transparencyFadeTime) {
			for (int i = 0; i < renders.Length; i ++) {

				Renderer r = renders[i];

				if (r.material.HasProperty("_Color")) {
					Color c = r.material.color;
					c.a = Mathf.Lerp(rendersAlpha[i], transparency, t / transparencyFadeTime);
					r.material.color = c;
				}
			}
			t += Time.deltaTime;
			yield return 0;
		}
	}

	/// <summary>
	/// Reverses FadeObject using its stored renderers and alphas, skipping destroyed renderers.
	/// </summary>
	public IEnumerator UnfadeObject() {

		float t = 0;
		while (t < transparencyFadeTime) {
			for (int i = 0; i < renders.Length; i ++) {

				Renderer r = renders[i];
				if (r != null && r.material.HasProperty("_Color")) {
					Color c = r.material.color;
					c.a = Mathf.Lerp(transparency, rendersAlpha[i], t / transparencyFadeTime);
					r.material.color = c;
				}
			}
			t += Time.deltaTime;
			yield return 0;
		}
	}


	public void ThrowObject() {
		throwable.GotThrown();
		objectHeld.velocity = Vector3.zero;

		Vector3 local = Player.Instance.transform.position + Player.Instance.transform.forward * distanceToHold;

		float distCatch = (objectHeld.position - local).magnitude;
		float distOriginal = (objectOriginalPosition - local).magnitude;

		if (shouldTransparent) StartCoroutine (UnfadeObject ());
		// Throw force scales with how far the object travelled toward the hold point. Starting 4
		// away and now 1 away gives 0.75 of GetForceForThrow.
		objectHeld.AddForce((Player.Instance.transform.forward) * (Mathf.Lerp(0, throwable.GetForceForThrow(), 1f - distCatch / distOriginal)));

		objectHeld.useGravity = originalGravity;

		// Clearing objectHeld stops the FixedUpdate steering and lets the next catch happen.
		objectHeld = null;
		throwable = null;
	}



	public void Update() {

		if(isGravityOn) {
			if(gravityInstance == null ) {
				Camera cam = GameManager.Instance.mainCamera;

				// Spawned at a viewport point and parented to the camera so it follows the view.
				gravityInstance = Instantiate(gravityParticle, cam.ViewportToWorldPoint(gravityParticlePosition), Quaternion.identity);

				gravityInstance.transform.parent = cam.transform;
				gravityInstance.transform.localRotation = gravityParticle.transform.rotation;

			}
			if(objectHeld == null) {
				TryCatchObject();
			}
			if(gravityInstance != null && !soundPull.isPlaying ) {
			       	gravityInstance.SetActive(true); 
			      	soundPull.Play();
				}



		}else {
			if(gravityInstance != null) {
			      	gravityInstance.SetActive(false); 
				if(soundPull.isPlaying) {
					soundPull.Stop();
				}
			}

			if(objectHeld != null) {
				soundPush.Play (1f, 0, 1);
				ThrowObject();
			}
		}



	}

}
