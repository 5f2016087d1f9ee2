/*
 * A breakable chest that loses one HP per hit, or up to three from a grenade. Once emptied it
 * opens, may fire a Penalty weapon at the player, and spins and shrinks away before it is
 * destroyed.
 */
using UnityEngine;

public class Chest : Breakable
{


    public Weapon Penalty;
    private bool open = false;

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        // Hits after opening are ignored, so no further reports or sounds.
        if (open) return;

        Grader.ReportHit(this, this, weapon);

        iTween.PunchRotation(gameObject, Vector3.left * 20, 1);

        Granade g = weapon.GetComponent<Granade>();

        if(g != null)
        {
            // Stops as soon as Hit opens the chest, so a chest at 2 HP takes only two of the
            // three.
            for(int i=0;i<3 && !open;i++)
            {
                Hit();
            }
        }
        else
        {
            Hit();
        }
        

        if (HP <= 0)
        {
            PlayDieSound();            
        }
        else
        {
            PlayHitSound();
        }
        
    }

    System.Collections.IEnumerator tween()
    {
        yield return 0;
        yield return new WaitForSeconds(0.5f);
        Vector3 scale = gameObject.transform.localScale;
        iTween.ScaleTo(gameObject, scale * 1.5f, 0.5f);
        yield return new WaitForSeconds(0.2f);
        Rotate r = gameObject.AddComponent<Rotate>();
        r.Speed = 1000;
        r.Dir = Vector3.up;
        iTween.ScaleTo(gameObject, new Vector3(0f, 0f, 0f), 1f);
        yield return new WaitForSeconds(0.2f);
    }



    public void Hit()
    {
        HP--;

        if (HP <= 0)
        {
            open = true;

            GetComponent<Animation>().Play("open");
            // The 3 s delay leaves time for the open animation and the tween.
            Destroy(gameObject, 3f);

            // 40% chance; the board's collider is set to ignore the penalty's collider.
            if (Random.value < 0.4f)
            {
                GameObject go = Penalty.Create(transform.position, (GameManager.Instance.Player.transform.position - transform.position).normalized);
                Physics.IgnoreCollision(Board.Current.GetComponent<Collider>(), go.GetComponent<Collider>());
            }

            StartCoroutine(tween());
        }
    }
}
