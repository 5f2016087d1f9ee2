/*
 * On devices where GUIManager.IsTablet() is false, Awake overrides the widget's bottom anchor
 * offsets with the Absoulte and Relative values set here.
 */
using UnityEngine;

public class BottomAnchorMobile : MonoBehaviour 
{
    public int Absoulte;
    public float Relative;
	public void Awake () 
	{
        if(!GUIManager.IsTablet())
        {
            var a = this.GetComponent<UIWidget>();
            a.bottomAnchor.absolute = Absoulte;
            a.bottomAnchor.relative = Relative;
        }
	}
}
