// Stand-in for UnityEngine's Rigidbody (velocity, forces, drag and gravity integrated each fixed step).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public enum RigidbodyInterpolation
	{
		None,
		Interpolate,
		Extrapolate
	}

	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> All = new List<Rigidbody>();

		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyInterpolation interpolation;
		Vector3 addedVelocity, addedAngular;

		public Rigidbody()
		{
			All.Add(this);
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: return v * (dt / mass);
				case ForceMode.Acceleration: return v * dt;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				addedVelocity += Change(force, mode);
			}
		}

		public void AddForce(float x, float y, float z)
		{
			AddForce(new Vector3(x, y, z));
		}

		public void AddRelativeForce(Vector3 force)
		{
			AddForce(transform.TransformDirection(force));
		}

		public void AddRelativeForce(float x, float y, float z)
		{
			AddRelativeForce(new Vector3(x, y, z));
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				addedAngular += Change(torque, mode);
			}
		}

		public void AddRelativeTorque(Vector3 torque)
		{
			AddTorque(transform.TransformDirection(torque));
		}

		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddTorque(transform.TransformDirection(new Vector3(x, y, z)), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			Vector3 d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((dist > 0f ? d / dist : Vector3.up) * (explosionForce * falloff));
		}

		internal void Step(float dt)
		{
			if (isKinematic)
			{
				addedVelocity = addedAngular = Vector3.zero;
				return;
			}
			velocity += addedVelocity;
			angularVelocity += addedAngular;
			addedVelocity = addedAngular = Vector3.zero;
			if (useGravity)
			{
				velocity += Physics.gravity * dt;
			}
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity = Vector3.ClampMagnitude(angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), 7f);
			Transform t = transform;
			t.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f)
			{
				t.rotation = Quaternion.AngleAxis(w * dt * 57.29578f, angularVelocity / w) * t.rotation;
			}
		}
	}
}
