/*
 * Dissolves a model by overlaying an animated grid material and fading its own materials through a
 * "_Mask" value. GridOut keeps each usable renderer's original materials in dic. It gives that
 * renderer a new array: a shared grid material at index 0, followed by masked-shader copies of its
 * materials. It then tweens the grid in, spawns Effect, fades the model out, waits GridDelay,
 * tweens the grid out and removes the UVMovers. OnPoolDestroy puts the saved shaders back. Length
 * sums the same four timings in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GridOutEffect : MonoBehaviour {
	public float GridInTime = 0.5f;
	public float GridDelay;
	public float ModelOutTime = 1f;
	public float GridOutTime = 0.5f;
	public AudioClip Sound;

	public Material GridOutMaterial;

	private Creature creature;
	private Renderer[] rnds;
	private Material gridMat;
	private Dictionary<Renderer, Material[]> dic;
	private Material[] allMats;

	public float Length() {
		return GridInTime + GridDelay + ModelOutTime + GridOutTime;
	}

	public IEnumerator GridOut(Transform effectParent) {
		rnds = GetComponentsInChildren<Renderer>();
		gridMat = Instantiate(GridOutMaterial) as Material;

		dic = new Dictionary<Renderer, Material[]>();
		int cnt = 0;

		for(int i=0;i<rnds.Length;i++) {
			if ( rnds[i].tag == "Shadow" || rnds[i].tag == "Particle") {
				if ( rnds[i].tag=="Particle" && rnds[i].GetComponent<ParticleSystem>())
					rnds[i].GetComponent<ParticleSystem>().emissionRate = 0f;

				// Nulling the entry makes the second loop skip shadow and particle renderers.
				rnds[i] = null;
				continue;
			}

			dic.Add(rnds[i], rnds[i].materials );
			rnds[i].enabled = true;

			// This counts slots for allMats. Diamond materials below never fill their slot, so the
			// tail of allMats can stay null, and TweenMaskMats skips nulls.
			cnt += rnds[i].materials.Length;
		}

		allMats = new Material[cnt];
		cnt = 0;

		Shader specularShader = ShaderCache.Find("Mobile/Circle Masked Bumped Specular");
		Shader diffuseShader = ShaderCache.Find("Mobile/Circle Masked Bumped Diffuse");

		foreach(Renderer rnd in rnds) {
			if ( !rnd )
				continue;

			// Adds one extra slot at the front for the grid overlay.
			Material[] mats = new Material[ rnd.materials.Length + 1 ];
			mats[0] = gridMat;

			// Adds one UVMover per renderer, and each one targets the same gridMat.
			UVMover uv = gameObject.AddComponent<UVMover>();
			uv.TargetMat = mats[0];
			uv.Speed = new Vector2(0.3f, 0.5f);

			for (int i = 1; i < mats.Length; i++) {
				mats[i] = rnd.materials[i-1];

				// A copied diamond material keeps its own shader if its main texture is 3D or a
				// cubemap. Otherwise it gets the diffuse mask shader with mask and fader at 0. It
				// is never added to allMats, so the fade never touches it.
				if ( mats[i].shader.name.ToLower().Contains("diamond") ) {
					mats[i] = new Material(mats[i]);
					if ( mats[i].mainTexture is Texture3D || mats[i].mainTexture is Cubemap)
						continue;

					mats[i].shader = diffuseShader;
					mats[i].SetFloat("_Mask", 0f);
					mats[i].SetFloat("_Fader", 0f);
					continue;
				}

				if ( mats[i].shader.name.ToLower().Contains("specular") ) {
					mats[i] = new Material(mats[i]);
					mats[i].shader = specularShader;
				}
				else {
					mats[i] = new Material(mats[i]);
					mats[i].shader = diffuseShader;
				}

				// Model materials start fully unmasked at 1 with opaque alpha, so the later tween
				// from 1 to 0 fades them out.
				mats[i].SetFloat("_Mask", 1f);
				mats[i].SetFloat("_Fader", 0.2f);

				Color col = mats[i].color;
				col.a = 1f;
				mats[i].color = col;

				allMats[cnt++] = mats[i];
			}

			rnd.materials = mats;

		}
			
		Color c = gridMat.color;
		c.a = 1f;
		gridMat.color = c;

		if (Sound)
			Sound.PlayMax();

		yield return StartCoroutine(TweenMaskGrid(GridInTime, gridMat, 0f, 1f));

		if ( Effect )
			Instantiate(Effect, effectParent.position, Effect.transform.localRotation);

		yield return StartCoroutine(TweenMaskMats(ModelOutTime, allMats, 1f, 0f));
		yield return new WaitForSeconds(GridDelay);

		yield return StartCoroutine(TweenMaskGrid(GridOutTime, gridMat, 1f, 0f));
			
		// This removes every UVMover on this object, not only the ones added above.
		UVMover[] uvs = gameObject.GetComponents<UVMover>();
		for (int i = 0; i < uvs.Length; i++) {
			Destroy( uvs[i] as Object );
		}
	}

	public void OnPoolDestroy() {
		if ( dic != null ) {
			foreach( KeyValuePair<Renderer, Material[]> kvp in dic ) {
				Material[] mats = kvp.Value;
				Renderer renderer = kvp.Key;

				Material[] rmats = renderer.materials;
				// A length mismatch means the grid slot is still present, so the array goes
				// through Remove(0), where GridOut put the grid material.
				if( rmats.Length != mats.Length ) {
					rmats = rmats.Remove( 0 );
				}

				for( int i = 0; i < mats.Length; ++i ) {
					// Only shaders are restored, onto the current copied materials. The mask and
					// fader values set by GridOut stay.
					rmats[i].shader = mats[i].shader;
				}
				renderer.materials = rmats;
			}
		}
	}

	/// <summary>
	/// Each tween below steps t by the frame time, yields one frame, and lerps by t / time. After
	/// the loop it sets the exact end value, because the last frame's fraction stays below 1. If
	/// time is 0 or less, only the end value is set.
	/// </summary>
	public IEnumerator TweenAlphaGrid(float time, Material mat, float from, float to) {
		float t = 0;

		Color c = mat.color;
		c.a = from;

		while ( t < time ) {
			c.a = Mathf.Lerp(from, to, t / time);
			mat.color = c;

			t += Time.deltaTime;
			yield return 0;
		}

		c.a = to;
		mat.color = c;
	}

	public IEnumerator TweenTilingGrid(float time, Material mat, float from, float to) {
		float t = 0;

		while ( t < time ) {
			mat.mainTextureScale = new Vector2(Mathf.Lerp(from, to, t / time), Mathf.Lerp(from, to, t / time));

			t += Time.deltaTime;
			yield return 0;
		}

		mat.mainTextureScale = new Vector2(to, to);
	}

	public IEnumerator TweenMaskGrid(float time, Material mat, float from, float to) {
		float t = 0;

		while ( t < time ) {
			// For example, with time 0.5 going from 0 to 1, the mask is 0.5 about 0.25 seconds in.
			mat.SetFloat("_Mask", Mathf.Lerp(from, to, t / time) );

			t += Time.deltaTime;
			yield return 0;
		}

		mat.SetFloat("_Mask", to );
	}

	public IEnumerator TweenMaskMats(float time, Material[] mats, float from, float to) {
		float t = 0;

		while ( t < time ) {
			foreach(Material mat in mats) {
				if (mat)
					mat.SetFloat("_Mask", Mathf.Lerp(from, to, t / time) );
			}

			t += Time.deltaTime;
			yield return 0;
		}

		foreach(Material mat in mats) {
			if ( mat )
				mat.SetFloat("_Mask", to );
		}
	}

}
