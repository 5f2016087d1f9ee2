/*
 * A coin pickup that grows in over 0.3 s when it spawns and collects itself one second later,
 * adding Currency to the user's gems.
 */
using UnityEngine;

public class Coin : Pickable
{
    public GameObject CollectParticle;


    public int Currency = 10;
    public int Score;
    public float DieTime = new float();
    public AudioClip CollectSound;

    public void Awake()
    {

    }

    // Use this for initialization
    public void Start()
    {
        Grader.ReportSpawn(this, this);

        iTween.ScaleFrom(this.gameObject, this.transform.localScale / 100f, 0.3f);

        this.DelayAction(1f, () => { Collect(); });
    }

    public override void OnPickStart()
    {
        if (CollectSound != null)
        {
            AudioPool.instance.PlayMax(CollectSound, 2);
        }
    }

    private void _Collect()
    {
        Collect();
    }

    public override void Collect()
    {
        base.Collect();



        // Currency is 10 unless set in the inspector.
        User.Current.Gems += Currency;

        if (CollectParticle != null)
        {
            Instantiate(CollectParticle, transform.position, Quaternion.identity);
        }

        Destroy(gameObject);
    }
}
