/*
 * A support unit that moves to a guard point, faces a given direction, then hunts and attacks
 * enemies for a set time while showing a countdown, and finally walks off the stage and destroys
 * itself. Defend builds these four steps with Add. During the engage step, FindAndDestroy runs
 * alongside WaitGameTime and Countdown2 shows the remaining seconds. The scan line's renderers
 * fade in when the hunt starts and fade out on leaving, each through its own colour coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class SupportAI : AI {
	public UILabel labelPrefab;
	public TextMesh textMesh;

	public SupportAI() {
	}

	public override void Awake() {
		base.Awake();
		
		if(ScanLine) ScanLine.SetActive(false);
		if(textMesh) textMesh.gameObject.SetActive(false);
	}

	public void Defend(Vector3 position, Vector3 direciton, float time) {
		// A busy AI is cleared first, so the new steps replace whatever it was doing.
		if(state != States.Idle) ClearAndStop();

		Add(While(creature.Run(position, false, true), creature.LookAt(position)), false);
		// 100/256 is about 0.39, so with direction (1,0,0) the creature faces a point 0.39 units
		// along x from the guard point.
		Add(While(Wait(1), creature.LookAt(position + direciton * 100f / 256f)), false);
		Add(Parallel(While(WaitGameTime(time), FindAndDestroy(direciton)), Countdown2(time)), false);
		Add(GetOut(), false);
	}

	/// <summary>
	/// Counts down on a UILabel anchored to a new child object at the top of the first collider. At
	/// the end the label is only made transparent.
	/// </summary>
	public IEnumerator Countdown(float time) {
		UILabel label = Instantiate<UILabel>(labelPrefab, Vector3.zero, Quaternion.identity);
		Vector3 textPosition = creature.transform.position;
		textPosition.y = creature.colliders[0].bounds.max.y;

		GameObject bar = new GameObject("Bar");
		bar.transform.parent = transform;
		bar.transform.localScale = Vector3.one;
		bar.transform.localRotation = Quaternion.identity;
		bar.transform.localPosition = Vector3.zero;
		bar.transform.position = textPosition;

		label.SetAnchor(bar, -150, 0, 150, 150);
		label.hideIfOffScreen = true;
		label.text = time.ToString();


		while(time > 0) {
			time -= Time.deltaTime;
			// Rounds to the nearest second: 2.6 shows as 3 and 0.4 as 0.
			label.text = ((int)(time + 0.5f)).ToString();
			yield return 0;
		}

		label.alpha = 0;
	}


	public IEnumerator Countdown2(float time) {
		textMesh.gameObject.SetActive(true);

		while(time > 0) {
			// Time runs down only while GameManager.Tracked() is true, so otherwise the display
			// holds still.
			if(GameManager.Tracked()) time -= Time.deltaTime;
			textMesh.text = ((int)(time + 0.5f)).ToString();
			yield return 0;
		}

		textMesh.gameObject.SetActive(false);
	}

	public IEnumerator GetOut() {
		// The point 4000/256 = 15.625 units from here, on the side away from the stage centre, so
		// the unit walks outward.
		Vector3 position = transform.position + (transform.position - Stage.Current.transform.position).normalized * 4000f / 256f;

		if(ScanLine) colorTo(new Color(0, 0, 0, 0), .5f);
		yield return While(lookAt(position), creature.LookAt(position));
		yield return While(creature.Run(position, false, true), creature.LookAt(position));
		yield return While(creature.Dead(1), creature.FadeOut(1));

		Destroy(gameObject);
	}


	/// <summary>
	/// Starts one fade per renderer under ScanLine and does not wait for them. colorFrom fades from
	/// the given colour back to each renderer's current colour; colorTo fades the other way.
	/// </summary>
	public void colorFrom(Color color, float time) {
		Renderer[] rnd_list = this.ScanLine.GetComponentsInChildren<Renderer>();
		foreach(Renderer rnd in rnd_list) {
			StartCoroutine(colorFrom(rnd, color, time));
		}
	}
	
	public void colorTo(Color color, float time) {
		Renderer[] rnd_list = this.ScanLine.GetComponentsInChildren<Renderer>();
		foreach(Renderer rnd in rnd_list) {
			StartCoroutine(colorTo(rnd, color, time));
		}
	}

	public IEnumerator colorFrom(Renderer rnd, Color color, float time) {
		Color originColor = rnd.material.MainColor("_Color");
		string prop = rnd.material.MainColorProperty("_Color");
		for(float t=0; t<time; t+=Time.deltaTime) {
			float v = t / time;
			// At a quarter of the time, the colour is 75% the given colour and 25% the original.
			rnd.material.SetColor(prop, color * (1-v) + originColor * v);
			yield return 0;
		}
	}

	public IEnumerator colorTo(Renderer rnd, Color color, float time) {
		Color originColor = rnd.material.MainColor("_Color");
		string prop = rnd.material.MainColorProperty("_Color");
		for(float t=0; t<time; t+=Time.deltaTime) {
			float v = t / time;
			rnd.material.SetColor(prop, color * v + originColor * (1-v));
			yield return 0;
		}
	}

	public IEnumerator lookAt(Vector3 target) {
		// Waits until the heading is within 15 degrees; the turn itself comes from the
		// creature.LookAt paired with this in While.
		while(Quaternion.Angle(Quaternion.LookRotation((target - transform.position).normalized), transform.rotation) > 15f) {
			yield return 0;
		}
	}

	public IEnumerator lookAt(Enemy target) {
		// This also ends early if the target is gone or dead.
		while(target != null && !target.dead && Quaternion.Angle(Quaternion.LookRotation((target.transform.position - transform.position).normalized), transform.rotation) > 15f) {
			yield return 0;
		}
	}

	public IEnumerator FindAndDestroy(Vector3 direciton) {
		creature.SendMessage("Ready");

		if(ScanLine) {
			ScanLine.SetActive(true);
			colorFrom(new Color(0, 0, 0, 0), .5f);
		}

		while(!creature.dest.dead) {
			// find valid target
			Enemy target = null;
			Stage stage = GameManager.Instance.CurrentStage;
			if(stage != null) {
				foreach(Chapter chap in stage.CurrentLevels) {
					foreach(Enemy e in chap.Enemies) {
						// Takes the first live enemy whose local height is above -0.1 and whose
						// flat bearing lies within 140 degrees of the defend direction. List order
						// decides ties.
						if(e != null && !e.dead && e.transform.localPosition.y > -.1f) {
							Vector3 vector = e.transform.position - transform.position;
							vector.y = 0;
							vector.Normalize();
							if(Vector3.Angle(vector, direciton) <= 140f) {
								target = e;
								break;
							}
						}
					}
					if(target != null) break;
				}
			}


			// When no enemy qualifies, the scan retries every quarter second.
			if(target == null) {
				yield return Wait(.25f);
				continue;
			}


			// aiming -> attack
			while(target != null && !target.dead && target.creature.dest.enabled) {
				yield return While(lookAt(target), creature.LookAt(target.creature.center));
				// The target is checked again after aiming, because it can die or lose its dest
				// while the unit turns.
				if(target != null && !target.dead && target.creature.dest.enabled) {
					yield return While(creature.Attack(target.creature.center, 1), creature.LookAt(target.creature.center));
				}
			}


			// Waits one frame before scanning again after each target has been dealt with.
			yield return 0;
		}
	}
}
