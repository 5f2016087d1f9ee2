/*
 * Moves this object onto a registered HintPoint's position and re-parents it into whichever game
 * GUI tree, VR or normal, contains that point. Its own local scale, zero rotation and local z are
 * kept. Placement runs in Start and once more on the first LateUpdate.
 */
using Tellatra;
using UnityEngine;

public class HintPointConnector : MonoBehaviour
{
    [SerializeField]
    public HintPoint.Point point;

    private bool updateInUpdate;

    public void Awake()
    {
        this.updateInUpdate = false;
    }

    public void Start()
    {
        if (!HintPoint.Points.ContainsKey(this.point))
        {
            Debug.Log("Cannot connect to point " + this.point.ToString());
        }
        else
        {
            // Setting parent keeps the world transform, which alters local scale. The scale saved
            // here is written back after re-parenting.
            Vector3 localScale = base.transform.localScale;
            Transform transform = HintPoint.Points[this.point];
            // If the point lies in neither GUI tree, the parent is left unchanged and only the
            // position is copied.
            if (transform.IsChildOf(GUIManager.Instance.GameGUIVR.transform))
            {
                base.transform.parent = GUIManager.Instance.GameGUIVR.transform;
            }
            else if (transform.IsChildOf(GUIManager.Instance.GameGUINormal.transform))
            {
                base.transform.parent = GUIManager.Instance.GameGUINormal.transform;
            }
            base.transform.localScale = localScale;
            base.transform.localRotation = Quaternion.identity;
            // Only x and y come from the point. The original local z is restored after the world
            // position is set, so depth ordering in the GUI is unchanged.
            float z = base.transform.localPosition.z;
            base.transform.position = transform.position;
            base.transform.localPosition = Extender.WithZ(base.transform.localPosition, z);
        }
    }

    public void LateUpdate()
    {
        // The first LateUpdate comes after every Start of that frame, so a point that was
        // registered or moved by another Start is picked up on this second pass.
        if (!this.updateInUpdate)
        {
            this.updateInUpdate = true;
            this.Start();
        }
    }
}
