/*
 * A health pickup that heals the player by HP, capped at full health, then shows a message and
 * vibrates the device.
 */
using UnityEngine;

public class Health : Pickable
{
    public GameObject DieParticle;

    public int HP;
    public AudioClip clip;

    public override void Collect()
    {
        base.Collect();

        if (clip != null)
        {
            GameManager.Instance.EffectsSource.clip = clip;
            GameManager.Instance.EffectsSource.Play();
        }

        GameManager.Instance.Player.HP += HP;

        // With FullHP 100, HP 90 and a 25-point pickup, 115 is cut to 100, but the message still
        // says +25.
        if (GameManager.Instance.Player.HP > GameManager.Instance.Player.FullHP)
        {
            GameManager.Instance.Player.HP = GameManager.Instance.Player.FullHP;
        }

        ShowMessage.Instance.Message("hp", "+" + HP.ToString() + " HP", 1f);

        Handheld.Vibrate();

        if (DieParticle != null)
        {
            Instantiate(DieParticle, transform.position, Quaternion.identity);
        }

        Destroy(this.gameObject);
    }
}
