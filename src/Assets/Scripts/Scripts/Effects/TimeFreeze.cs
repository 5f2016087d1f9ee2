/*
 * A game effect that slows enemies and restyles the video background while it runs. Only one
 * instance is active at a time; starting another adds its Duration to the active one and returns.
 * The active one hooks the arcade's enemy-add event and gives living non-Magling enemies a Freazer
 * with FreezeScale. It also spawns particles and a snow GUI and tweens the video material's _Power
 * and _Tint up. LinkedDestroy callbacks fade those visuals back out. OnEffectStop resets the time
 * scale, unhooks the event and restores the enemies.
 */
using UnityEngine;

public class TimeFreeze : GameEffect
{
	public Shader Vineat;

	static TimeFreeze currentTimeFreeze;

	public float FreezeScale = 0.1f;

	public override void OnEffectStart(GameObject starter)
	{
		if (currentTimeFreeze)
		{
			currentTimeFreeze.Duration += Duration;
			return;
		}
		currentTimeFreeze = this;
		// This assumes the current chapter is an Arcade, since OnEnemyAdd is used on the cast
		// result.
		var arcade = Chapter.Current as Arcade;
		arcade.OnEnemyAdd += OnEnemyAdd;
		AddToEnemies();
		if (Particle)
		{
			var part = GameObject.Instantiate(Particle);
			part.transform.parent = arcade.transform;
			part.transform.localScale = Particle.transform.localScale;
			part.transform.localPosition = Vector3.zero;
			part.transform.localRotation = Quaternion.identity;
			gameObject.AddComponent<LinkedDestroy>().Set(null, n => {
				var ta = part.AddComponent<TweenAlphaAll>();
				ta.from = 1f;
				ta.to = 0f;
				ta.duration = 1f;
				GameObject.Destroy(part, 1f);
			});
		}

		ArcadeGUI.Instance.SetTimeColor(new Color(0.3607843f,0.8156863f,1f));
		var r = VideoTextureBehaviour.instance.GetComponent<Renderer>();
		var mat = new Material(Vineat);
		mat.mainTexture = VideoTextureBehaviour.Texture();
		mat.color = new Color(200/255f, 1, 1, 1);
		mat.SetFloat("_Power", 0f);
		mat.SetFloat("_Tint", 0f);
		// The current values are read so the tweens start from wherever the renderer's material
		// stands now.
		var power = r.material.GetFloat("_Power", 0f);
		var tint = r.material.GetFloat("_Tint", 0f);
		// If the renderer already uses this shader, the new material starts from that colour and
		// tweens to the new tint, which avoids a visible jump.
		var isrestore = r.material.shader == Vineat;
		var rndColor = mat.color;
		if (isrestore)
		{
			mat.color = r.GetComponent<Renderer>().material.color;
		}
		r.material = mat;
		if (isrestore)
		{
			TweenColor.Begin(r.gameObject, 0.2f, rndColor);
		}
		var twn =  r.gameObject.AddComponent<MaterialTween>();
		twn.attribute = "_Power";
		twn.from = power;
		twn.to = 1.75f;
		twn.duration = 1f;
		// The tween component is removed at 1.1 s, just after its 1 s run ends.
		Destroy(twn, 1.1f);
		twn = r.gameObject.AddComponent<MaterialTween>();
		twn.attribute = "_Tint";
		twn.from = tint;
		twn.to = 0.1f;
		twn.duration = 1f;
		Destroy(twn, 1.1f);
		// The teardown tweens _Power from 1.75 to 0 and _Tint from 0.1 to 0 over 0.5 s. The video
		// restore runs at 0.6 s, once both tweens are done.
		gameObject.AddComponent<LinkedDestroy>().Set(null, n => {
			GameManager.Instance.DelayAction(0.6f, VideoTextureBehaviour.Restore);
			twn = r.gameObject.AddComponent<MaterialTween>();
			twn.attribute = "_Power";
			twn.from = 1.75f;
			twn.to = 0f;
			twn.duration = 0.5f;
			Destroy(twn, 0.6f);
			twn = r.gameObject.AddComponent<MaterialTween>();
			twn.attribute = "_Tint";
			twn.from = 0.1f;
			twn.to = 0;
			twn.duration = 0.5f;
			Destroy(twn, 0.6f);
		});
		var gui = NGUITools.AddChild(GUIManager.Instance.GuiParent, SnowGUI);
		gameObject.AddComponent<LinkedDestroy>().Set(null, (GameObject g) => {
			var twns = gui.GetComponentsInChildren<UITweener>();
			foreach (var twn2 in twns)
			{
				twn2.duration = 1f;
				twn2.PlayReverse();
			}
			Destroy(gui, 1f);
		});
	}

	public void OnEnemyAdd(Enemy e)
	{
		if (!(e.creature is Magling))
		{
			e.gameObject.AddComponent<Freazer>().SpeedScaler = FreezeScale;
		}
	}

	public void AddToEnemies()
	{
		// The freezes are staggered by 0.1 s per enemy: the first at 0 s, the second at 0.1 s, the
		// third at 0.2 s.
		var k = 0f;
		foreach (var e in Chapter.Current.Enemies)
		{
			if (!e || e.dead || e.creature is Magling)
			{
				continue;
			}
			this.DelayAction(k, e2 => {
				// The enemy is checked again because it may have died or been destroyed during the
				// delay.
				if (e2 && !e2.dead)
				{
					e2.gameObject.AddComponent<Freazer>().SpeedScaler = FreezeScale;
				}
			}, e);
			k += 0.1f;
		}
	}

	public void RemoveFromEnemies()
	{
		foreach (var e in Chapter.Current.Enemies)
		{
			if (!e || e.dead)
			{
				continue;
			}
			// Maglings never receive a Freazer, so this component check skips them.
			var f = e.gameObject.GetComponent<Freazer>();
			if (f)
			{
				f.Restore();
			}
		}
	}

	public override void OnEffectStop()
	{
		// Instances that only extended the active freeze return here; only the active one undoes
		// the effect.
		if (currentTimeFreeze != this)
		{
			return;
		}
		GameTime.Scale = 1f;
		currentTimeFreeze = null;
		var arcade = Chapter.Current as Arcade;
		arcade.OnEnemyAdd -= OnEnemyAdd;
		RemoveFromEnemies();
	}
}
