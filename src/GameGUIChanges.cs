/*
 * On start, copies this component's flags into GameGUI's static visibility settings, unless the
 * player's furthest stage is past MaxRank, and then asks an existing GameGUI to apply them.
 */
using UnityEngine;

public class GameGUIChanges : MonoBehaviour
{
	private void Start()
	{
		ChapterData data = User.Current.GetMaxChapter(GameManager.Instance.selectedGame);
		// A MaxRank of -1 disables the cap. For example, MaxRank 3 with StageId 5 returns early
		// and leaves the GUI unchanged.
		if (this.MaxRank >= 0 && this.MaxRank < data.StageId)
		{
			return;
		}
		// The old value is kept so the switch sound plays only when the fire button goes from
		// hidden to shown.
		bool old = GameGUI.ShowFireButton;
		GameGUI.ShowFireButton = this.PrimaryFire;
		GameGUI.ShowSFireButton = this.SecondaryFire;
		GameGUI.ShowGemBox = this.GemBox;
		GameGUI.ShowSwitchButton = this.PrimaryFireSwitch;
		GameGUI.ShowCrosshair = this.Crosshair;
		if (GameGUI.Instance != null)
		{
			if (!old && GameGUI.ShowFireButton)
			{
				Player.Instance.switchWeaponSound.Play();
			}
			GameGUI.Instance.ApplyGameGUIChanges();
		}
	}

	public bool PrimaryFire;

	public bool SecondaryFire;

	public bool GemBox;

	public bool PrimaryFireSwitch;

	public int MaxRank = -1;

	public bool Crosshair = true;
}
