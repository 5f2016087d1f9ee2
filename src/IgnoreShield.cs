/*
 * Marker component; Shield.IsCollideable treats weapons that carry it as non-colliding.
 */
using UnityEngine;

public class IgnoreShield : MonoBehaviour
{

  
    void Start()
    {

    }

    void Update()
    {

    }
}
