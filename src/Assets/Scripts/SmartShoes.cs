/*
 * Outside VR, shows animated shoes that orbit the arrow's center as a walking demo. After a 1.4
 * second delay they fade in, then each frame they circle at RotateSpeed degrees per second. Once
 * the swept angle passes the arrow's, they fade out. If the player has walked into the arc, they
 * stay hidden; otherwise they reset to the starting pose and replay.
 */
using UnityEngine;

public partial class SmartShoes : MonoBehaviour {

    public SmartArrow Arrow;
    public Animator animator;
    public float AnimationSpeed = 1;
    public float RotateSpeed = 1;

    float totalAngle;
    bool moved;
    bool finished;
	// Use this for initialization
	public void Start ()
    {
        if(GameManager.isVR)
        {
            gameObject.SetActive(false);
            return;
        }
        startPoint = transform.position;
        startRot = transform.rotation;
        if (Arrow.Angle < 0)
            RotateSpeed = -RotateSpeed;
        gameObject.SetActive(false);
        Extender.GlobalDelayAction(this, 1.4f, () =>
            {
                if (gameObject)
                {
                    gameObject.SetActive(true);
                    StartCoroutine(Extender.Fade(gameObject, 0.5f, 0, 1, true, true));
                }
            });
    }

    public void Update()
    {
        if (animator.speed != AnimationSpeed)
            animator.speed = AnimationSpeed;
        if (!moved)
        {
            var angle = Arrow.PlayerAngle();
            // Counts as moved once the player is more than 10 degrees into the arc but short of
            // its end.
            if (angle > 10 && angle < Mathf.Abs(Arrow.Angle))
            {
                moved = true;
            }
        }
        if (Mathf.Abs(totalAngle) > Mathf.Abs(Arrow.Angle))
        {
            transform.RotateAround(Arrow.center, Vector3.up, RotateSpeed * Time.deltaTime);
            // Keeps a fade from starting again on every frame while one is already running.
            if (!finished)
            {
                finished = true;
                if (moved)
                {
                    StartCoroutine(Extender.Fade(gameObject, 0.5f, 1, 0, true, true, () =>
                    {
                        gameObject.SetActive(false);
                        finished = false;
                    }));
                }
                else
                {
                    StartCoroutine(Extender.Fade(gameObject, 0.5f, 1, 0, true, true, () =>
                    {
                        finished = false;
                        StartCoroutine(Extender.Fade(gameObject, 0.5f, 0, 1, true, true));
                        totalAngle = 0;
                        transform.position = startPoint;
                        transform.rotation = startRot;
                    }));
                }
            }
        }
        else
        {
            transform.RotateAround(Arrow.center, Vector3.up, RotateSpeed * Time.deltaTime);
            totalAngle += RotateSpeed * Time.deltaTime;
        }
    }
}
