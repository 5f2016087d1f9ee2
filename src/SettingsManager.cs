/*
 * Holds the game's option flags as statics and applies changes to audio, the music source, the
 * camera torch and Vuforia image targets. Each setter stores its flag and then pushes it to the
 * engine object, while AutoSS and Bleeding are only stored here.
 */
using UnityEngine;
using Vuforia;

namespace Torderio
{
    public class Settings : MonoBehaviour
    {
        public static bool Sound = true;
        public static bool Music = true;
        public static bool ExtendedTracking;
        public static bool AutoSS = true;
        public static bool Bleeding = true;
        public static bool Flash = false;

        public void Awake()
        {
            // Pushes the stored extended-tracking flag to the trackers when this component wakes.
            SetExtendedTracking(ExtendedTracking);
        }

        public static void SetFlash(bool on)
        {
            Flash = on;
            CameraDevice.Instance.SetFlashTorchMode(on);
        }
        public static void SetSound(bool on)
        {
            Sound = on;
            // Muting is done by pausing the listener; turning sound on also restores full volume.
            AudioListener.pause = !Sound;
            if (on)
            {
                AudioListener.volume = 1;
            }

        }

        public static void SetMusic(bool on)
        {
            Music = on;

            MusicManager.Instace.GetComponent<AudioSource>().mute = !on;
        }

        

        public static void SetExtendedTracking(bool on)
        {

            ExtendedTracking = on;
            
            var trackables = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
            foreach (var tb in trackables)
            {
                ImageTargetBehaviour itb;
                
                
                itb = tb as ImageTargetBehaviour;
                // Only image targets are switched; trackables of other kinds are left as they are.
                if (itb == null)
                    continue;

                if (on==false)
                {
                    itb.ImageTarget.StopExtendedTracking();
                }
                else
                {
                    itb.ImageTarget.StartExtendedTracking();
                }
                
                
                
            }                
        }
		
	}


}
