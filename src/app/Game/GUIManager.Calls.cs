// The one-argument OpenWindow(window) that hint callers use (Tutorial1, Tutorial2, TeleportMachine, ScoreRewarder, DestroyOnAction): no window to go back to.
public partial class GUIManager
{
	public WindowGUI OpenWindow(WindowGUI prefab)
	{
		return OpenWindow(prefab, null);
	}
}
