/*
 * When started, this can pull every live enemy out of play on a staggered schedule. It then stops
 * every other running effect, closes the arcade spawn limit for a while and flashes the camera
 * video material. OnEffectStart drives all of this and schedules teleportAway once for each enemy.
 * The limit goes to 0 at once and back to 1 after 2.5 seconds (4.5 at Rookie rank), and the same
 * extra time is added to Duration. OnEffectStop raises the limit to int.MaxValue, and gridOut runs
 * a creature's red grid-out before destroying it.
 */
using System.Collections;
using UnityEngine;

public class TeleportEffect : GameEffect
{
    public Shader Vineat;

    public bool KillCreatures;

    private void teleportAway(Enemy enemy)
    {
        // Spawns Particle at the creature's center with a random rotation, then destroys the enemy
        // 0.1 s later.
        Instantiate(Particle, enemy.creature.center.position, UnityEngine.Random.rotation);
        Destroy(enemy.gameObject, 0.1f);
    }

    public override void OnEffectStart(GameObject starter)
    {
        if (KillCreatures)
        {
            // Removal times start at 0.4 s and grow by 0.15 s per enemy, so the first three go at
            // 0.4, 0.55 and 0.7 s.
            float time = 0.4f;
            foreach (Enemy enemy in Chapter.Current.Enemies)
            {
                // Destroyed or already dead enemies are skipped, so each enemy is handled and
                // counted once.
                if (!enemy || enemy.dead) continue;
                GridEffect grid = enemy.GetComponent<GridEffect>();
                if (grid) Destroy(grid);
                CreatureRate rate = enemy.GetComponent<CreatureRate>();
                // With CreatureRate disabled, ScoreRewarder.OnEnemyDeath gives these enemies no
                // score.
                if (rate) rate.enabled = false;
                enemy.enabled = false;
                enemy.dead = true;
                // Outside survival, each removed enemy counts as a miss unless it is a Magling; in
                // survival the miss is reported through ScoreRewarder.Missed below.
                if(!(Chapter.Current is ArcadeSurvival) && !(enemy.creature is Magling)) ArcadeGrader.GetCurrent().Missed(enemy);
                enemy.creature.move.speed = 0;
                this.DelayAction(time, teleportAway, enemy);
                time += 0.15f;
            }
        }

        // inside=false makes ScoreRewarder play only its red explosion, without the popup and
        // grid-out.
        if (starter && starter.GetComponent<Enemy>() && Chapter.Current is ArcadeSurvival) ScoreRewarder.Missed(starter.GetComponent<Enemy>(), false);
        // The foreach is left after each StopEffect and the list is scanned again, so the
        // enumeration never continues after a stop; the loop ends when a pass finds nothing but
        // this effect.
        bool stopped = true;
        while (stopped)
        {
            stopped = false;
            foreach (GameEffect effect in GameEffects)
                if (effect != this)
                {
                    effect.StopEffect();
                    stopped = true;
                    break;
                }
        }
        (Chapter.Current as Arcade).LimitTotal = 0;
        float extra = 0;
        if (ArcadeRanks.GetRank(User.Current.ArcadeScore) == ArcadeRanks.ArcadeRank.Rookie) extra = 2;
        Duration += extra;
        this.DelayAction(2.5f + extra, () =>
        {
            // Chapter.Current is checked because the chapter may be gone when the delay ends.
            if (Chapter.Current) (Chapter.Current as Arcade).LimitTotal = 1;
        });

        Renderer vuforia = VideoTextureBehaviour.instance.GetComponent<Renderer>();
        Material mat = new Material(Vineat);
        mat.mainTexture = VideoTextureBehaviour.Texture();
        mat.color = new Color(1, 0, 0, 1);
        mat.SetFloat("_Power", 0);
        mat.SetFloat("_Tint", 0);

        // Each tween starts from the current material's values (0 if unset), so the flash begins
        // where an earlier one left off.
        float startPower = Extender.GetFloat(vuforia.material, "_Power", 0f);
        float startTint = Extender.GetFloat(vuforia.material, "_Tint", 0f);

        // If Vineat is already on screen, the new material starts from the old color and fades to
        // red over 0.2 s instead of snapping.
        bool changeColor = vuforia.material.shader == Vineat;
        Color col = mat.color;
        if (changeColor) mat.color = VideoTextureBehaviour.instance.GetComponent<Renderer>().material.color;


        vuforia.material = mat;

        if (changeColor) TweenColor.Begin(vuforia.gameObject, 0.2f, col);
        
        // The first two tweens push _Power to 1 and _Tint to 0.3 within 0.01 s; after 0.1 s the
        // other two bring both back to 0 over 0.5 s. Each tween component is destroyed when its
        // window ends.
        MaterialTween tween =
                    vuforia.gameObject.AddComponent<MaterialTween>();
        tween.attribute = "_Power";
        tween.from = startPower;
        tween.to = 1f;
        tween.duration = 0.01f;
        Destroy(tween, 0.1f);

        tween =
                    vuforia.gameObject.AddComponent<MaterialTween>();
        tween.attribute = "_Tint";
        tween.from = startTint;
        tween.to = 0.3f;
        tween.duration = 0.01f;
        Destroy(tween, 0.1f);

        tween =
            vuforia.gameObject.AddComponent<MaterialTween>();
        tween.attribute = "_Power";
        tween.from = 1f;
        tween.to = 0;
        tween.duration = 0.5f;
        tween.delay = 0.1f;
        Destroy(tween, 0.6f);

        tween =
            vuforia.gameObject.AddComponent<MaterialTween>();
        tween.attribute = "_Tint";
        tween.from = 0.3f;
        tween.to = 0;
        tween.duration = 0.5f;
        tween.delay = 0.1f;
        Destroy(tween, 0.6f);

        // Restores the video texture at 0.6 s, when the fade-out ends.
        GameManager.Instance.DelayAction(0.6f, VideoTextureBehaviour.Restore);
    }

    public static IEnumerator gridOut(Creature c)
    {
        yield return new WaitForSeconds(0.5f);
        yield return c.StartCoroutine(c.GridOutRed(0.5f));
        Destroy(c.gameObject);
    }


    public override void OnEffectStop()
    {
        if (Chapter.Current) (Chapter.Current as Arcade).LimitTotal = int.MaxValue;
    }
}
