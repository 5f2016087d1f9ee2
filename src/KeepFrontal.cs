using UnityEngine;

// Keeps an effect (the FatherShip's final explosion) in front of where it was placed: each frame it
// sits `radius` away from that point towards the player's view and faces the player.
public class KeepFrontal : MonoBehaviour
{
    public float radius;

    Vector3 anchor;

    public void Start()
    {
        anchor = transform.position;
    }

    public void LateUpdate()
    {
        if (Player.Instance == null)
        {
            return;
        }
        Vector3 toViewer = Player.Instance.transform.position - anchor;
        if (toViewer.sqrMagnitude < 0.000001f)
        {
            return;
        }
        toViewer.Normalize();
        transform.position = anchor + toViewer * radius;
        transform.rotation = Quaternion.LookRotation(toViewer);
    }
}
