/*
 * A harmful pickup that costs the player DamagePenalty health and takes TimePenalty from the
 * game's remaining time, with a message and a vibration.
 */
using UnityEngine;

public class Skull : Pickable
{
    public GameObject CollectParticle;

    public float DamagePenalty;
    public int ScorePenalty;
    public float TimePenalty;
    public AudioClip CollectSound;

    public override void Collect()
    {
        base.Collect();

        if (CollectSound != null)
        {
            GameManager.Instance.EffectsSource.clip = CollectSound;
            GameManager.Instance.EffectsSource.Play();
        }

        GameManager.Instance.Player.HP -= DamagePenalty;

        // Health is floored at 1 so a skull never kills: HP 10 with a 25 penalty ends at 1.
        if (GameManager.Instance.Player.HP <= 0)
        {
            GameManager.Instance.Player.HP = 1;
        }



        GameTime.TimeLeft -= TimePenalty;

        ShowMessage.Instance.Message("skull", "-" + TimePenalty.ToString() + " Time", 3f);

        Handheld.Vibrate();

        if (CollectParticle != null)
        {
            Instantiate(CollectParticle, transform.position, Quaternion.identity);
        }

        Destroy(this.gameObject);
    }
}
