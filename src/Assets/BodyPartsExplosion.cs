/*
 * Scatters a model's pieces with physics and later fades and removes them. Init gives every child
 * renderer a Rigidbody and, where missing, a smaller BoxCollider, then pushes each piece with
 * randomized forces. After LiveTime, onLifeEnd copies grid timings, sound and material from the
 * "GridOut" resource into a reversed GridEffectNew and destroys the object once that effect's
 * TotalTime has passed.
 */
using UnityEngine;

public partial class BodyPartsExplosion : MonoBehaviour {
    public Transform ExplosionPoint;
    public float RandomForce;
    public float Force = 30000;
    public float Radius = 100;
    public float Torque = 500;
    public float LiveTime = 1.5f;
    // --------------------------------------------------------------------
    public void Init() {
        this.DelayAction(LiveTime, onLifeEnd);
        Renderer[] rnds = GetComponentsInChildren<Renderer>();
        foreach (var r in rnds) {
            Rigidbody rg = r.GetComponent<Rigidbody>();
            if (!rg) {
                rg = r.gameObject.AddComponent<Rigidbody>();
            }
            if (!r.GetComponent<Collider>()) {
                BoxCollider col = r.gameObject.AddComponent<BoxCollider>();
                // A fresh BoxCollider fits the renderer's bounds, so halving its size makes each
                // piece collide as a box half its visible size.
                col.size = col.size / 2;
            }
            // The explosion origin is moved to a random point 20 units from ExplosionPoint for
            // each piece, so pieces that start close together still fly in different directions.
            rg.AddExplosionForce(Force, ExplosionPoint.position + Random.onUnitSphere * 20, Radius);
            if (Torque != 0) {
                rg.AddTorque(Torque * Random.onUnitSphere);
            }
            if (AdditionalForce != Vector3.zero) {
                rg.AddForce(AdditionalForce);
            }
            if (RandomForce != 0) {
                rg.AddForce(RandomForce * Random.onUnitSphere);
            }
        }
    }
    // --------------------------------------------------------------------
    void onLifeEnd() {
        // The delayed call can arrive after the object is already gone; returning here skips the
        // effect setup in that case.
        if (!gameObject) {
            return;
        }
        var gridOut = (Resources.Load("GridOut") as GameObject).GetComponent<GridOutEffect>();
        var grid = gameObject.AddComponent<GridEffectNew>();
        grid.Reverse = true;
        grid.GridOutTime = gridOut.GridOutTime;
        grid.GridInTime = gridOut.GridInTime;
        grid.Sound = gridOut.Sound;
        grid.material = gridOut.GridOutMaterial;
        Destroy(gameObject, grid.TotalTime());
    }
}
