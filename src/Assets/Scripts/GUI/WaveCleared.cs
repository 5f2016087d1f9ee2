/*
 * Shows the given wave number on the label, e.g. 3 becomes "WAVE 3".
 */
using UnityEngine;

public class WaveCleared : MonoBehaviour 
{
    public UILabel label;
    public void SetWave(int wave)
    {
        label.text = "WAVE " + wave;
    }
}
