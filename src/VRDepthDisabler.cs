/*
 * In VR only, strips DepthMask shading from this object's renderer on Awake. A sole DepthMask
 * material is removed entirely; otherwise each DepthMask material gets the cached "Empty" shader.
 */
using UnityEngine;


public class VRDepthDisabler : MonoBehaviour {
    void Awake()
    {
        if(GameManager.isVR)
            DisableDepths();
    }

    public void DisableDepths()
    {
        var rend = gameObject.GetComponent<Renderer>();
        if (rend)
        {
            if(rend.materials.Length == 1 && rend.material.shader.name == "DepthMask")
            {
                rend.materials= new Material[0];
            }
            for (int i = 0; i < rend.materials.Length; ++i)
            {
                if (rend.materials[i].shader.name == "DepthMask")
                {
                    rend.materials[i].shader = ShaderCache.Find("Empty");
                }
            }
        }

    }
}
