/*
 * Shows the Prefab popup in 3D GUI at the creature's centre when its registered death handler
 * runs.
 */
using UnityEngine;

public partial class PopupDeath : MonoBehaviour
{
    void Start()
    {
        GetComponent<Creature>().AddDeathHandle(OnEnemyDeath, -2);
    }

    public bool OnEnemyDeath(Weapon w, Collision c)
    {
        GUIManager.Instance.Add3DGUI(Prefab, GetComponent<Creature>().center.position);
        return false;
    }
}
