/*
 * Declares a window that adds nothing to InOutWindowGUI.
 */
using UnityEngine;

public class ExpansionBuyGUI : InOutWindowGUI
{
}
