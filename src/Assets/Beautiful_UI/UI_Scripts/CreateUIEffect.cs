/*
 * Awake spawns the effect prefab as a child with its transform reset; when a depth widget is set,
 * it hands that widget to every ParticleUI in the spawned object.
 */
using UnityEngine;

public partial class CreateUIEffect : MonoBehaviour {

    public UIWidget depthWidget;
    public void Awake()
    {
        GameObject particleGO = NGUITools.AddChild(gameObject, effect);
        particleGO.transform.parent = transform;
        particleGO.transform.localScale = Vector3.one;
        particleGO.transform.localPosition = Vector3.zero;
        particleGO.transform.localRotation = Quaternion.identity;

        if(depthWidget)
        {
            // Passing true also finds ParticleUI components on inactive children.
            var particles = particleGO.GetComponentsInChildren<ParticleUI>(true);
            foreach(var p in particles)
            {
                p.DepthWidget = depthWidget;
                // Awake is called by hand after DepthWidget is set, so each particle's setup runs
                // again with the widget in place.
                p.Awake();
            }
        }
    }
}
