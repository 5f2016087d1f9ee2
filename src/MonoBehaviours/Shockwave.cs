/*
 * Weapon that pulses in a loop during a battle: battle start restarts the Wave coroutine, and
 * battle end stops it and the particles. Each pulse fires the animator trigger and the particles.
 * For up to HitTimeEnd seconds it then compares the player's flat distance from the board centre
 * with a squared radius scaled by ColliderCurve, leaving early when the player is inside. It then
 * waits Delay seconds before the next pulse.
 */
using System.Collections;
using UnityEngine;

public class Shockwave : Weapon
{
    public float Distance;
    public AudioClip HitAudio;
    public AnimationCurve ColliderCurve;
    private float realDistance;
    private ParticleSystem particle;
    
    public float Delay = 2f;

    private Animator animator;
    public float HitTime = 1f;
    public float HitTimeEnd = 2f;

    public void Awake()
    {
        animator = GetComponent<Animator>();
        particle = GetComponent<ParticleSystem>();

        GameManager.OnBattleStart += StartShockwaves;
        GameManager.OnBattleEnd += StopShockwaves;
    }

	public void OnDestroy()
	{
		GameManager.OnBattleStart -= StartShockwaves;
	    GameManager.OnBattleEnd -= StopShockwaves;
	}

    public void StartShockwaves()
    {
        // Unity's overloaded null check catches a destroyed component that is still subscribed to
        // the static event, and unsubscribes it.
        if (this == null || gameObject == null) { GameManager.OnBattleStart -= StartShockwaves; return; }
        if (!gameObject.activeInHierarchy) return;

        // Stopping by name first keeps repeated battle starts from stacking parallel Wave loops.
        StopCoroutine("Wave");
        StartCoroutine("Wave");
    }

    public void StopShockwaves(bool won)
    {
        if (this == null || gameObject == null) { GameManager.OnBattleEnd -= StopShockwaves; return; }
        if (!gameObject.activeInHierarchy) return;

        StopCoroutine("Wave");

        if (particle) particle.Stop();
    }

    public void RandomRotate()
    {
        transform.Rotate(0F, Random.value * 360, 0F);
    }

    public IEnumerator Wave()
    {
        yield return new WaitForSeconds(1);

        // Converts Distance from board-local X into world space and squares it, so the loop can
        // compare squared magnitudes. On an unrotated board at the origin with scale 2, Distance 3
        // gives 6, squared 36.
        realDistance = Board.Current.transform.TransformPoint(Distance, 0f, 0f).x;
        realDistance *= realDistance;

        if (particle) particle.Stop();

        // The loop ends once Stage.Current is cleared.
        while (Stage.Current)
        {
            if(animator) animator.SetTrigger("Pulse");
            if (particle) particle.Play(true);

            if (!Stage.Current) yield break;
            float startShockTime = Time.time;
            while (Time.time - startShockTime < HitTimeEnd && Stage.Current)
            {
                Vector3 p1 = Player.Instance.transform.position;
                p1.y = 0f;

                Vector3 p2 = Board.Current.transform.position;
                p2.y = 0f;


                // The squared radius is scaled by the curve at the elapsed time: a curve value of
                // 0.5 with realDistance 36 catches a player closer than about 4.24 units. The
                // check applies only when GameManager.Tracked() is true.
                if (GameManager.Tracked() && Vector3.SqrMagnitude(p1 - p2) < realDistance * ColliderCurve.Evaluate(Time.time - startShockTime))
                {
                    break;
                }

                yield return 0f;
            }

            yield return new WaitForSeconds(Delay);
        }
    }

    private IEnumerator closeMessage()
    {
        yield return new WaitForSeconds(1);
        GUIManager.Instance.CloseWindow(GUIManager.Instance.GetBackGUI);
        GUIManager.Instance.ShowCrosshair(false);
    }

    private IEnumerator whileWait(float secs)
    {
           yield return new WaitForSeconds(secs);
    }
}
