/*
 * Scene component with empty Start and Update hooks; it keeps no state.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour
{
   
    private void Start()
    {
        
    }

    private void Update()
    {

    }
}
