/*
 * Pickable lever that works once. Picking it plays a sound, turns the handle and, one second
 * later, calls Collect. Collect lets the player fire again, starts the wheel and strip animations,
 * hides the message, raises the pit stone and ends the current chapter as a win. Awake creates a
 * hidden hand sprite under the GUI root.
 */
using UnityEngine;

public class PitHandle : Pickable {
    public GameObject messageText;
    public Transform handleTransform;
    public AudioClip handleSound;
    public Transform wheelTransfrom;
    public Transform stripTransfrom;
    public UISprite handSpritePrefab;
    public UISprite handSprite;

	public override void Pick () {
        if (Picked)
            return;

        Picked = true;
        Extender.Play(handleSound, 1, 0, 1);
        OnPickStart();
        // iTween's RotateBy amounts are full turns, so this is a quarter turn about x over one
        // second, matching the one-second delay before Collect.
        iTween.RotateBy(handleTransform.gameObject, iTween.Hash("x", -0.25f, "time", 1));
        Extender.DelayAction(this, 1, Collect);
	}

    public void Awake() {      
        handSprite = UnityEngine.Object.Instantiate(handSpritePrefab);
        handSprite.transform.parent = GUIManager.Instance.GuiParent.transform;
        // Assigning transform.parent keeps the world transform, so the local position and scale
        // are reset afterwards.
        handSprite.transform.localPosition = Vector3.zero;
        handSprite.transform.localScale = handSpritePrefab.transform.localScale;
        handSprite.gameObject.SetActive(false);
    }

	
	// Update is called once per frame
	public void Update () {
	
	}
    public override void Collect() {
        Player.Instance.CanFire = true;
        wheelTransfrom.gameObject.GetComponent<Rotate>().enabled = true;
        stripTransfrom.gameObject.GetComponent<UVMover>().enabled = true;
        messageText.SetActive(false);
        StartCoroutine(PitStone.instance.GoUp());

        // GoUp is started as a coroutine and keeps running while the chapter ends.
        Chapter.Current.End(Stage.EndState.Win);
        
    }
}
