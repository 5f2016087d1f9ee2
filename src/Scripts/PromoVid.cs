/*
 * Plays the promo video only once. If the PromoVid preference is already 1, it loads NextScene at
 * once. Otherwise it sets that flag, saves it and loads NextScene when the video reaches its end.
 */
using UnityEngine;
using UnityEngine.Video;
public class PromoVid : MonoBehaviour
{
    public VideoPlayer movie;
    public string NextScene = "Loading";

    public void Awake()
    {
        if (PlayerPrefs.GetInt ("PromoVid", 0) == 1) {
            Application.LoadLevel(NextScene);
		} else {

            movie.loopPointReached += (x) =>
            {
                 

                PlayerPrefs.SetInt("PromoVid", 1);
                PlayerPrefs.Save();
                Application.LoadLevel(NextScene);
            };

            

        }
    }

        
   
}
