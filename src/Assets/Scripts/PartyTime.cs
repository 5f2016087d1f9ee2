/*
 * A GameEffect that clears the arcade and runs a scripted spawn sequence. On start it sets
 * LimitTotal to 0, plays audio and a particle, swaps the video background to the Vineat shader,
 * and launches Spawner. Spawner freezes and kills every living enemy one at a time, scores them as
 * one combo, then spawns set formations: two rounds normally, one in survival. Once the field is
 * clear it calls StopEffect. OnEffectStop lifts the limit and stops enemies dancing. Callbacks
 * given to LinkedDestroy fade the particle and restore the background and slice count.
 */
using UnityEngine;
using System;
using System.Collections;

public class PartyTime : GameEffect
{
    public int FrontLine, BackLine;
    public Shader Vineat;
    public AudioClip Start, End;

    public override void OnEffectStart(GameObject starter)
    {
        var arcade = (Chapter.Current as Arcade);
        // The zero limit is what makes MaglingsSpreader refuse to spawn while this effect runs.
        arcade.LimitTotal = 0;

        // Kept so the callback below can restore the slice count that Spawner changes.
        var slices = arcade.Slices;
        Extender.Play(Start, 1, 0, 1);

        GetComponent<AudioSource>().Play();

        // Particle.
        if (Particle)
        {
            GameObject go = Instantiate(Particle);
            go.transform.parent = arcade.transform;
            go.transform.localScale = Particle.transform.localScale;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            // The callback fades the particle's alpha from 1 to 0 over one second and destroys it
            // when the fade ends.
            gameObject.AddComponent<LinkedDestroy>().Set(null, g => {

                var fade = go.AddComponent<TweenAlphaAll>();
                fade.from = 1;
                fade.to = 0;
                fade.duration = 1;
                Destroy(go, 1);
            });
        }

        // Background.
        var r = VideoTextureBehaviour.instance.GetComponent<Renderer>();
        var m2 = new Material(Vineat);

        m2.mainTexture = VideoTextureBehaviour.Texture();
        m2.SetFloat("_Power", 0);
        m2.SetFloat("_Tint", 0);
        m2.color = Color.black;

        // The current shader values become the tween start points, so the background moves
        // smoothly from wherever it is.
        float power1 = r.material.GetFloat("_Power", 0);
        float tint1 = r.material.GetFloat("_Tint", 0);
        bool replaceVidShader = r.material.shader == Vineat;
        Color color1 = m2.color;

        // If Vineat is already on the renderer, the new material starts with the old colour and
        // tweens to black over 0.2 s, so the colour does not jump.
        if (replaceVidShader)
        {
            m2.color = r.GetComponent<Renderer>().material.color;
        }
        r.material = m2;

        if (replaceVidShader)
        {
            TweenColor.Begin(r.gameObject, 0.2f, color1);
        }

        var twn = r.gameObject.AddComponent<MaterialTween>();
        twn.attribute = "_Power";
        twn.from = power1;
        twn.to = 1.75f;
        twn.duration = 1;
        // Each tween component is removed 0.1 s after its one-second run finishes.
        Destroy(twn, 1.1f);

        twn = r.gameObject.AddComponent<MaterialTween>();
        twn.attribute = "_Tint";
        twn.from = tint1;
        twn.to = 0.1f;
        twn.duration = 1;
        Destroy(twn, 1.1f);

        gameObject.AddComponent<LinkedDestroy>().Set(null, n => {

            // Scheduled on GameManager.Instance instead of on this effect.
            Extender.DelayAction(GameManager.Instance, 0.6f, VideoTextureBehaviour.Restore);

            arcade.Slices = slices;
            var twn2 = r.gameObject.AddComponent<MaterialTween>();
            twn2.attribute = "_Power";
            twn2.from = 1.75f;
            twn2.to = 0;
            twn2.duration = 0.5f;
            Destroy(twn2, 0.6f);

            twn2 = r.gameObject.AddComponent<MaterialTween>();
            twn2.attribute = "_Tint";
            twn2.from = 0.1f;
            twn2.to = 0;
            twn2.duration = 0.5f;
            Destroy(twn2, 0.6f);
        });

        // Collect enemies.
        StartCoroutine(Spawner());
    }

    public IEnumerator Spawner()
    {
        var arcade = (Chapter.Current as Arcade);
        Vector3 pos = Vector3.zero;

        int count = 0;
        var sr = arcade.GetComponent<ScoreRewarder>();
        // Score is reset before the kills are scored.
        arcade.TotalPoints = 0;

        foreach (var e in arcade.Enemies)
        {
            if (e && !e.dead)
            {
                // Living enemies stop moving during the 0.2 s pause before the kills.
                e.creature.move.speed = 0;
            }
        }    

        // The blitz timestamp is saved and written back after the kills, so scoring them leaves
        // blitz timing as it was.
        var blitzTime = sr.lastBlitzTime;
        yield return new WaitForSeconds(0.2f);

        foreach (var enemy in arcade.Enemies)
        {
            if (enemy && !enemy.dead)
            {
                GameObject go = Instantiate(MiniParticle);
                go.transform.localPosition = enemy.creature.center.position;
                enemy.enabled = false;
                enemy.dead = true;

                // Maglings die too but are left out of the combo count and its position.
                if (!(enemy.creature is Magling))
                {
                    pos = enemy.transform.position;
                    count++;
                }

                // The 0.15 s pause between kills staggers the death particles.
                yield return new WaitForSeconds(0.15f);

                sr.OnEnemyDeath(enemy, null, null);
                Destroy(enemy.gameObject);
            }
        }

        sr.lastBlitzTime = blitzTime;
        sr.Combo(count, pos);

        float startTime = GameTime.TimePassed;

        var isSurvival = (Chapter.Current as ArcadeSurvival);

        for (int c = 0; c < 2; c++)
        {
            if (!arcade) break;

            // Each round waits until no monsters remain.
            while (arcade.Monsters() > 0)
            {
                yield return 0;
            }

            yield return new WaitForSeconds(0.1f);

            arcade.TotalSpawns = BackLine;

            bool first = true;
            Vector3 firstPos = Vector3.zero;
            Vector3 lastPos = Vector3.zero;

            if (isSurvival)
            {
                // More slices in survival (19 against 13) give narrower angular steps for the
                // formation.
                arcade.Slices = 19;
            }
            else
            {
                arcade.Slices = 13;
            }

            for (int s = 0; s < BackLine; s++)
            {
                var prefab = arcade.Spreader.NextPrefab();
                var enemy = Instantiate(prefab);
                enemy.RestoreHP();

                enemy.transform.parent = arcade.transform;
                // The back line takes empty slices pushed out to 1.4 times the slice radius.
                enemy.transform.localPosition = arcade.FindEmptySlice(enemy, false) * 1.4f;
                enemy.transform.localScale = prefab.transform.localScale;

                if (Chapter.Current is ArcadeSurvival)
                {
                    enemy.GetComponent<ArcadeAI>().StartDancing();
                }
                enemy.GetComponent<ArcadeAI>().Target = arcade.PredictContactPoint(arcade.TotalSpawns);
                arcade.AddEnemy(enemy);

                if (first)
                {
                    // The first spawned enemy of the round fires the arcade's wave start.
                    arcade.OnWaveStart();
                    firstPos = enemy.transform.localPosition;
                    first = false;
                }

                lastPos = enemy.transform.localPosition;

                yield return new WaitForSeconds(0.1f);
            }

            var angle = 360 / (float)arcade.Slices;
            var middlePoint = (firstPos + lastPos) / 2;
            // Rotating back by half the spread centres the front line on the back line. With 13
            // slices the step is about 27.7°; with FrontLine = 3 the enemies sit at −27.7°, 0° and
            // +27.7° from the midpoint.
            middlePoint = Quaternion.Euler(0, -angle * (FrontLine - 1) / 2f, 0) * middlePoint;
            // The midpoint of two points on the circle lies inside it, so it is normalised before
            // being scaled by 0.8.
            middlePoint.Normalize();

            for (int s = 0; s < (FrontLine); s++)
            {
                var prefab = arcade.Spreader.NextPrefab();
                var enemy = Instantiate(prefab);
                enemy.RestoreHP();

                enemy.transform.parent = arcade.transform;
                enemy.transform.localPosition = middlePoint * 0.8f;
                enemy.transform.localScale = prefab.transform.localScale;
                arcade.FindEmptySlice(enemy);

                if (Chapter.Current is ArcadeSurvival)
                {
                    enemy.GetComponent<ArcadeAI>().StartDancing();
                }
                enemy.GetComponent<ArcadeAI>().Target = arcade.PredictContactPoint(arcade.TotalSpawns);
                arcade.AddEnemy(enemy);

                middlePoint = Quaternion.Euler(0, angle, 0) * middlePoint;
                yield return new WaitForSeconds(0.1f);
            }

            arcade.OnWaveEnd();

            if (isSurvival)
            {
                break;
            }
            yield return 0;
        }

        while (arcade.Monsters() > 0)
        {
            yield return 0;
        }

        // The effect ends only after every spawned enemy is gone.
        StopEffect();
    }

    public override void OnEffectStop()
    {
        GetComponent<AudioSource>().Pause();
        Extender.Play(End, 1, 0, 1);

        var arcade = (Chapter.Current as Arcade);
        // Restores spawning that OnEffectStart blocked.
        arcade.LimitTotal = Int32.MaxValue;

        var isSurvival = (Chapter.Current as ArcadeSurvival);
        if (isSurvival)
        {
            foreach (var e in arcade.Enemies)
            {
                if (e && e.creature.ai is ArcadeAI)
                {
                    (e.creature.ai as ArcadeAI).StopDancing();
                }
            }
        }
    }
}
