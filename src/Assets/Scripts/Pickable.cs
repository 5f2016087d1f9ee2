/*
 * Base for spinning pickups. Touching the player collects at once, while Pick runs a
 * grow-and-shrink tween and then collects. Subclasses override Collect and call the base first so
 * the pick is reported.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pickable : MonoBehaviour
{


    public float Speed = new float();
    public bool Picked = false;
    public Transform objTransform;
    public float PickSpeed = 10;

    private void Awake()
    {
        objTransform = transform;
    }

    public virtual void Collect()
    {
        Grader.ReportPick(this, this);
    }

    public virtual void Update()
    {
        // Spins Speed degrees per second, PickSpeed times faster once picked.
        if (Picked)
            objTransform.Rotate(0f, Time.deltaTime * Speed * PickSpeed, 0f, Space.Self);
        else
            objTransform.Rotate(0f, Time.deltaTime * Speed, 0f, Space.Self);
    }

    public virtual void Pick()
    {
        // Repeated picks are ignored.
        if (Picked)
            return;

        Picked = true;

        OnPickStart();

        StartCoroutine(tween());
    }

    public virtual void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject == GameManager.Instance.Player.gameObject)
        {
            Collect();
        }
    }

    public virtual void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject == GameManager.Instance.Player.gameObject)
        {
            ExitCollision();
        }
    }

    public virtual void ExitCollision()
    {

    }

    public virtual void OnPickStart()
    {

    }

    System.Collections.IEnumerator tween()
    {
        // Waits a frame before reading the scale. Stopping iTween cancels the unfinished grow
        // before the shrink starts, and Collect runs about 0.4 s after Pick.
        yield return 0;

        Vector3 scale = gameObject.transform.localScale;

        iTween.ScaleTo(gameObject, scale * 1.5f, 0.5f);

        yield return new WaitForSeconds(0.2f);

        iTween.Stop(gameObject);

        iTween.ScaleTo(gameObject, new Vector3(0f, 0f, 0f), 1f);

        yield return new WaitForSeconds(0.2f);

        Collect();
    }
}
