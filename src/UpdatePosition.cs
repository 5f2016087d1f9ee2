using UnityEngine;
public class UpdatePosition : MonoBehaviour {
    public UILabel Text;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // The distance is truncated to whole units.
        Text.text = ((int)Vector3.Distance(transform.position, GameManager.Instance.Player.transform.position)).ToString();
        Text.transform.LookAt(GameManager.Instance.Player.transform.position);
        // LookAt points the label's forward axis at the player, and the half-turn flips it so the
        // text faces the player the right way round.
        Text.transform.Rotate(0, 180, 0);
	}
}
