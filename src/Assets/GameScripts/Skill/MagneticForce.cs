/*
 * Pulls every rigidbody tagged "Magnetic" toward this object while swirling it, then tightens and
 * strengthens the pull and explodes. Start records each part's rigidbody, a random swirl axis and
 * an "arrived" flag in three parallel lists that share one index. FixedUpdate steps a phase
 * machine: phase 1 waits for all parts to arrive, phase 2 ramps force and radius, phase 3 waits
 * 0.4 seconds, and phase 4 calls Explode. After the switch, every part is pulled and swirled each
 * step.
 */
using UnityEngine;

public partial class MagneticForce : MonoBehaviour {
	public float _rotationForce;
	public float _coreRadius;
	public float _finalCoreRadius;
	public float _finalForce;
	public float _timeToExplode;

	private float _currForce;
	private float _currRadius;
	private float t;

	private System.Collections.Generic.List<Rigidbody> _magenticParts;
	private System.Collections.Generic.List<bool> _states;

	private int phase;

	#region Method

	public MagneticForce() {
		_rotationForce = 15f;
		_coreRadius = 1.5f;
		_finalCoreRadius = 0.2f;
		_finalForce = 200f;
		_timeToExplode = 4f;

		_magenticParts = new System.Collections.Generic.List<Rigidbody>();
		_randomDirection = new System.Collections.Generic.List<Vector3>();
		_states = new System.Collections.Generic.List<bool>();

		phase = 1;
	}

	private void Start()
	{
		_currForce = _rotationForce;
		_currRadius = _coreRadius;

		Vector3 tmpPos = transform.position;
		// Lifts the pull centre 1.2 units above where the object was placed.
		tmpPos.y += 1.2f;
		transform.position = tmpPos;

		_objects = GameObject.FindGameObjectsWithTag("Magnetic");

		foreach (GameObject go in _objects)
		{
			var rBody = go.GetComponent<Rigidbody>();
			var bCollider = go.GetComponent<BoxCollider>();
			// Gravity is off and drag is 8, so parts settle near the core rather than overshooting
			// and falling away.
			if (bCollider)
				bCollider.enabled = false;

			if (rBody)
			{
				rBody.useGravity = false;
				rBody.drag = 8f;
				_magenticParts.Add(rBody);
				_randomDirection.Add(Random.onUnitSphere);
				_states.Add(false);
			}
		}
	}

	private void FixedUpdate()
	{
		switch (phase)
		{
			case 1:
				CheckNextPhase();
				break;
			case 2:

				t += Time.deltaTime;

				// Mathf.Lerp clamps its fraction to 0..1. With the defaults at t = 2, the fraction
				// is 0.5, giving a force of 107.5 and a radius of 0.85.
				_currForce = Mathf.Lerp(_rotationForce, _finalForce, t / _timeToExplode);
				_currRadius = Mathf.Lerp(_coreRadius, _finalCoreRadius, t / _timeToExplode);

				if (t >= _timeToExplode)
				{
					phase++;
					t = 0;
				}
				break;
			case 3:
				t+= Time.deltaTime;
				if (t >= 0.4f)
				{
					t = 0;
					phase++;
				}
				break;
			case 4:
				Explode();
				break;
			default:
				break;
		}

		for (int i = 0; i < _magenticParts.Count; i++)
		{
			var p = _magenticParts[i];

			var diff = transform.position - p.transform.position;

			if (diff.magnitude > _currRadius)
			{
				p.AddForce(_currForce * diff.normalized);
			}
			else
			{
				_states[i] = true;
			}
			// The cross product is at right angles to both the part's random axis and the line to
			// the centre, so 0.2 of the force makes each part orbit on its own plane.
			p.AddForce(0.2f * _currForce * Vector3.Cross(_randomDirection[i], diff.normalized));
		}
	}

	private void Explode()
	{
		GUIManager.Instance.Add3DGUI(_glowingExplosion, gameObject);
		GetComponent<Destroyable>().OnDeath();

		for (int i = 0; i < _objects.Length; i++ )
			Destroy(_objects[i]);
		// Disabling the component stops FixedUpdate, so Explode runs only once.
		enabled = false;
	}

	private void CheckNextPhase()
	{
		// With no parts, the list is empty and phase 1 passes at once.
		bool canUpdate = true;
		foreach (bool state in _states)
		{
			if (!state)
				canUpdate = false;
		}

		if (canUpdate)
			phase++;
	}

	#endregion
}
