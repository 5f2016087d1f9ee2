/*
 * End-of-classic window that reveals a particle half a second after activation and, on closing,
 * makes the menu show its classic-win display.
 */
using UnityEngine;

public class ClassicEndGUI : InOutWindowGUI {
	public GameObject Particle;

	#region implemented abstract members of WindowGUI

	public override void OnActive ()
	{
		base.OnActive ();
		
		this.DelayAction(0.5f, () =>
				{
					Particle.gameObject.SetActive(true);
				});
	}

	public override void Close()
	{
		base.Close();
		
		(GUIManager.Instance.ShowMenu() as MenuGUI).ShowClassicWin();
	}
	#endregion
}
