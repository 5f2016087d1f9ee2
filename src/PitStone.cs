/*
 * Drives a stone platform whose height follows the current stage's deaths and runs the end-scene
 * effects. A static instance lets other objects reach it. Update raises the stone toward getHeight
 * while isDown is false; GoUp and GoDown switch that flag with looping sounds, and
 * WaitForUp/WaitForDown let coroutines wait on it. Creatures ride it by being reparented.
 */
using UnityEngine;
using System.Collections;

public partial class PitStone : MonoBehaviour {
    public static PitStone instance;
    public Transform Stone;

    public float upHeight;
    public float downHeight;
    public bool isDown;

    public AudioClip UpSound;
    public AudioClip DownSound;
    public float speed = 1;

    /// <summary>
    /// The last PitStone to wake becomes the instance; TriggerEgg calls into it during its own
    /// Awake.
    /// </summary>
    public void Awake() {
        instance = this;
    }

    public void Start() {
        StartCoroutine(GoUp());
    }

    public void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Timeline: the audio pauses and the protector's UVs start scrolling at once, Rays turn on at
    /// 1 s, the protector fades to transparent over 1 s from 2 s, and the explosion GUI appears at
    /// 4 s.
    /// </summary>
    public void EndScene() {             
        GetComponent<AudioSource>().Pause();
        UVMover mover = EggProtector.AddComponent<UVMover>();
        mover.Acceleration.x = 3;

        Extender.DelayAction(this, 2, delegate() {
            Color col = EggProtector.GetComponent<Renderer>().material.color;
            col.a = 0;
            iTween.ColorTo(EggProtector, col, 1);
        });

        Extender.DelayAction(this, 1, delegate() {
            Rays.SetActive(true);
            Extender.DelayAction(this, 3, delegate() {
                GUIManager.Instance.Add3DGUI(GlowingExplosion, gameObject);
            });
        });
    }

    public float getHeight() {
        Stage curStage = GameManager.Instance.CurrentStage;
        int total = curStage.totalLives;
        int deaths = curStage.totalDeaths;
        // Example: downHeight 0, upHeight 10, and 3 deaths out of 6 lives gives 5.
        return Mathf.Lerp(downHeight, upHeight, (float)deaths / (float)total);
    }

    public void Glow() {        
        iTween.ColorTo(Stone.gameObject, iTween.Hash("color", Color.red, "time", 0.5f));
        iTween.ColorTo(Stone.gameObject, iTween.Hash("color", Color.cyan, "time", 0.5f, "delay", 1f));
    }

    public void GetOnBoard(Creature c) {
        c.transform.parent = transform;
    }

    public void GetOffBoard(Creature c) {
        c.transform.parent = GameManager.Instance.CurrentStage.transform;
    }

    public IEnumerator WaitForDown() {
        while (!isDown) {
            yield return 0;
        }
    }

    public IEnumerator WaitForUp() {
        while (isDown) {
            yield return 0;
        }
    }


    public void Update() {
        float height = getHeight();
        // This only raises the stone, at speed units per second, and stops once it reaches height;
        // it never lowers it.
        if (!isDown) {
            if (transform.localPosition.y < height) {
                Vector3 pos = transform.localPosition;
                pos.y += Time.deltaTime * speed;
                transform.localPosition = pos;
            }
        }
    }

    public IEnumerator GoUp() {
        if (!isDown) yield break;

        GetComponent<AudioSource>().clip = UpSound;
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().volume = 0.5f;
        GetComponent<AudioSource>().Play();
        isDown = false;
        yield return new WaitForSeconds(1);
    }

    public IEnumerator GoDown() {
        if (isDown) yield break;


        GetComponent<AudioSource>().clip = DownSound;
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().volume = 0.5f;
        GetComponent<AudioSource>().Play();
        // isDown flips only after the sound has run for a second, so Update keeps raising the
        // stone until then.
        yield return new WaitForSeconds(1);
        isDown = true;

    }

    public void GoFaster() {
        iTween.Stop(gameObject,false);
        iTween.MoveTo(gameObject, iTween.Hash("y", upHeight, "time", 3.5f, "islocal",true,"easetype",iTween.EaseType.easeInOutCubic));
    }
}
