/*
 * On every shot of the attached HoldAttackScript, calls Scale on the game GUI's AdditiveScaler
 * with curve, maxScale, a random value between valueMin and valueMax, and a random duration
 * between durationMin and durationMax. Start needs both the HoldAttackScript and GameGUI.Instance
 * to exist.
 */
using UnityEngine;

public class ShootScaler : MonoBehaviour {
	public AnimationCurve curve;
	public float maxScale = 1;

	public float valueMin;
	
	public float valueMax;

	public float durationMin;
	
	public float durationMax;

	bool hasDelay;

	AdditiveScaler scaler;

	public void Start() {
		HoldAttackScript hold = GetComponent<HoldAttackScript>();
		hold.OnShot += OnShoot;
		hasDelay = hold.fireRate > 0;
		scaler = GameGUI.Instance.GetComponent<AdditiveScaler>();
	}

	public void OnShoot() {
		scaler.Scale(curve, UnityEngine.Random.Range(valueMin, valueMax), UnityEngine.Random.Range(durationMin, durationMax), maxScale);
	}
}
