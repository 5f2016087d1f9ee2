/*
 * Floats a label with the creature's CreatureRate value above it and turns it once toward the
 * player's position at label height.
 */
using UnityEngine;

public class RateShow : MonoBehaviour
{
    private UILabel label;
    private Transform center;

    void Start()
    {
        label = new GameObject("Rate").AddComponent<UILabel>();
        center = GetComponent<Creature>().center;

        if (label != null)
        {
            label.bitmapFont = GUIManager.Instance.DamageUI.bitmapFont;
            // The label lives under the chapter's UI panel, outside this object's hierarchy, so
            // OnDestroy removes it explicitly.
            label.transform.parent = Chapter.Current.GetUIPanel().transform;
            label.text = GetComponent<CreatureRate>().Rate.ToString();
            label.transform.position = transform.position + Vector3.up * 300;
            Vector3 pos = GameManager.Instance.Player.transform.position;
            pos.y = label.transform.position.y;
            label.transform.LookAt(pos);
            label.transform.Rotate(0, 180, 0);
            label.transform.localScale = GUIManager.Instance.DamageUI.transform.localScale;
            label.transform.localScale *= 3;
        }
    }

    void OnDestroy()
    {
        Destroy(label.gameObject);
    }

	// Update is called once per frame
	void Update () 
    {
        // Each frame it follows the creature's centre at 400 units up, which replaces the starting
        // offset of 300.
        label.transform.position = center.position + Vector3.up * 400;
	}
}
