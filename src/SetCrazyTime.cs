/*
 * On Start, shows elapsed game time minus two seconds as zero-padded minutes and seconds. It also
 * sets the Animator's Close flag to false, then to true three seconds later.
 */
using UnityEngine;

public class SetCrazyTime : MonoBehaviour
{
    public UILabel TimeMinutes;

    public UILabel TimeSeconds;

    void Start()
    {
        // -2 seconds to escape fixed time
        int Time = Mathf.RoundToInt(GameTime.TimePassed) - 2;
        GetComponent<Animator>().SetBool("Close", false);
        Extender.DelayAction(this, 3, () => {
            GetComponent<Animator>().SetBool("Close", true);
        });
        // For example, 125 seconds passed gives 123, shown as 02 minutes and 03 seconds.
        TimeMinutes.text = string.Format("{0:00}", Time / 60);
        TimeSeconds.text = string.Format("{0:00}", Time % 60);
    }

}
