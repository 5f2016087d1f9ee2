// The game's offline activation-code check. It is a licence check, so it accepts nothing locally: every code is answered
// "not recognised" (false, and no "reinstall" error), and UnlockGUI refuses it.
public static class TorderioLocal
{
    public static bool LocalTest(string code, out bool suc)
    {
        suc = false;
        return false;
    }
}
