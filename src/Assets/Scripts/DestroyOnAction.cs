/*
 * Destroys this object, or closes its WindowGUI, after Delay. This happens at once, or when an
 * enabled check fires: the player firing, switching weapon, gaining gems, losing gems, or a wave
 * ending. Each check runs as its own coroutine or event handler and ends in startDestroy. A stage
 * end skips the waiting and removes the object with zero delay. After removal, OpenOnDestory can
 * be opened after OpenDelay if the stage is still being played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyOnAction : MonoBehaviour {

    public bool FireCheck, SwitchCheck, PickGemsCheck, LoseGemsCheck, EndWaveCheck;

    public float Delay;

    public WindowGUI OpenOnDestory;
    public float OpenDelay;
    
    public void Start()
    {
        // With no check enabled, removal starts right away and only Delay applies.
        if (!SwitchCheck && !FireCheck && !PickGemsCheck && !LoseGemsCheck && !EndWaveCheck)
            startDestroy();
        else
        {
            // Subscribed only when a check is enabled, and removed again in OnDestroy so the stage
            // event does not call into a destroyed component.
            Stage.Current.StageEndEvent += fastDestroy;
            if (FireCheck)
            {
                StartCoroutine(ListenFire());
            }
            if (SwitchCheck)
            {
                StartCoroutine(ListenSwitch());
            }
            if (PickGemsCheck)
            {
                StartCoroutine(ListenPickGems());
            }
            if (LoseGemsCheck)
            {
                StartCoroutine(ListenLoseGems());
            }
            if (EndWaveCheck)
            {
                // startDestroy removes this handler itself, and fastDestroy removes it when the
                // stage ends first.
                Stage.Current.WaveEndEvent += startDestroy;
            }
        }
    }
    
    private void OnDestroy()
    {
        if (Stage.Current)
            Stage.Current.StageEndEvent -= fastDestroy;
    }

    private void fastDestroy(bool win)
    {
        if (EndWaveCheck && Stage.Current)
            Stage.Current.WaveEndEvent -= startDestroy;

        // Uses Unity's destroyed-object comparison, because the stage can end while this component
        // is being torn down.
        if (this != null && gameObject)
        {
            // Zeroing Delay makes removal at stage end immediate.
            Delay = 0;
            StartCoroutine(destroy());
        }
    }

    private void startDestroy()
    {
        if (EndWaveCheck)
                Stage.Current.WaveEndEvent -= startDestroy;
        StartCoroutine(destroy());
    }

    private IEnumerator destroy()
    {
        yield return new WaitForSeconds(Delay);
        WindowGUI gui = GetComponent<WindowGUI>();
        if (gui == null)
        {
            Destroy(gameObject);
        }
        else
        {
            GUIManager.Instance.CloseWindow(gui);
        }

        if(OpenOnDestory)
        {
            // The window opens only if, when the delay ends, a stage exists and is still in the
            // Playing state.
            Extender.GlobalDelayAction(this, OpenDelay, () => {
                if( Stage.Current != null && Stage.Current.State == Stage.EndState.Playing)
                    GUIManager.Instance.OpenWindow(OpenOnDestory);
            });
        }
    }
    public IEnumerator ListenSwitch()
    {
        WeaponConfig.WConfig weapon = Player.Instance.firstConfig;
        // Polls every frame until firstConfig refers to a different weapon config than the one
        // captured at start.
        while (gameObject && weapon == Player.Instance.firstConfig)
        {
            yield return 0;
        }
        startDestroy();
        yield break;
    }

    public IEnumerator ListenPickGems()
    {
        int gems = User.Current.Gems;
        while (gameObject)
        {
            // gems is refreshed every frame, so a rise since the previous frame triggers removal;
            // for example, going from 10 to 12 gems.
            if (gems < User.Current.Gems)
                break;
            gems = User.Current.Gems;
            yield return 0;
        }
        startDestroy();
        yield break;
    }

    public IEnumerator ListenLoseGems()
    {
        int gems = User.Current.Gems;
        while (gameObject)
        {
            if (gems > User.Current.Gems)
                break;
            gems = User.Current.Gems;
            yield return 0;
        }
        startDestroy();
        yield break;
    }
    public IEnumerator ListenFire()
    {
        while (!Player.Instance.isFiring)
        {
            yield return 0;
        }
        startDestroy();
        yield break;
    }
}
