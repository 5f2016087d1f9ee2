using UnityEngine;

// Scrolls a texture of a material (TargetMat, else the object's own material) by Speed UV units per
// second; Speed itself grows by Acceleration per second.
public class UVMover : MonoBehaviour {
    public Material TargetMat;
    public string TargetTexture = "_MainTex";
    public Vector2 Speed;
    public Vector2 Acceleration;

    Vector2 offset;

    public void Update() {
        Speed += Acceleration * Time.deltaTime;
        offset += Speed * Time.deltaTime;
        offset.x %= 1f;
        offset.y %= 1f;
        Material mat = TargetMat;
        if (mat == null) {
            Renderer rndr = GetComponent<Renderer>();
            if (rndr == null) {
                return;
            }
            mat = rndr.material;
        }
        mat.SetTextureOffset(TargetTexture, offset);
    }
}
