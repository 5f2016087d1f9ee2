/*
 * Coin-like pickup that adds its value to the current user's gems. Throw launches it with physics.
 * ThrowAndCollect then collects it after a delay and leaves a particle effect. The Magnet
 * coroutine instead flies it to the on-screen gem collector before collecting. Magnet reads the
 * Rigidbody that Throw stores, so Throw must run first.
 */
using UnityEngine;
using System.Collections;

public partial class Currency : MonoBehaviour
{
	public int value;
	private Rigidbody rigid;

	public void ThrowAndCollect(float upForce, float xzForce, float destroyTime)
	{
		Throw(upForce, xzForce);
		Extender.DelayAction(this,
							destroyTime,
							delegate
							{
								var effect = Instantiate(particle, transform.position, Quaternion.identity);
								effect.transform.parent = Stage.Current.transform;
								Collect();
							});
	}

	public void Throw(float upForce, float xzForce)
	{
		transform.Rotate(0f, UnityEngine.Random.Range(0, 360), 0f, Space.World);
		rigid = GetComponent<Rigidbody>();
		if (!rigid)
		{
			rigid = gameObject.AddComponent<Rigidbody>();
		}
		rigid.AddForce(new Vector3(0f, upForce, 0f));
		rigid.AddForce(new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)).normalized * xzForce);
	}

	public IEnumerator Magnet()
	{
		float startTime = Time.time;
		float distanceMax = (GameGUI.Instance.GetGemCollectorPosition(4) - transform.position).magnitude;
		Vector3 startVelocity = rigid.velocity;
		Vector3 startScale = transform.localScale;
		rigid.useGravity = false;
		while (transform.gameObject)
		{
			yield return new WaitForFixedUpdate();
			Vector3 targetPosition = GameGUI.Instance.GetGemCollectorPosition(4);
			Vector3 direction = targetPosition - transform.position;
			transform.localScale = Vector3.Lerp(startScale, startScale / 4, 1 - Mathf.Clamp01(direction.magnitude / distanceMax));
			// Speed toward the target grows with elapsed time. With distanceMax 10, the added
			// speed is 20/0.7*0.1, about 2.9 units/s at the start and about 31 units/s after one
			// second.
			rigid.velocity = (startVelocity + 2 * distanceMax * direction.normalized / 0.7f * (Time.time - startTime + 0.1f));
			// Stops when within 0.2 units, when the next physics step would overshoot, or after
			// two seconds.
			if ((direction.sqrMagnitude < 0.04f) || (rigid.velocity.magnitude * Time.fixedDeltaTime > direction.magnitude) || (Time.time - startTime > 2f))
			{
				break;
			}
		}
		Collect();
	}

	public void Collect()
	{
		User.Current.Gems += value;
		Destroy(gameObject);
	}
}
