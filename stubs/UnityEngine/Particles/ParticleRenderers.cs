// Stand-in for UnityEngine's ParticleSystemRenderer, the legacy ParticleRenderer and ParticleEmitter.
namespace UnityEngine
{
	public enum ParticleSystemRenderMode
	{
		Billboard,
		Stretch,
		HorizontalBillboard,
		VerticalBillboard,
		Mesh
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode;
		public float lengthScale = 2f;
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		internal int particleCount;

		public void Emit()
		{
			particleCount++;
		}

		public void ClearParticles()
		{
			particleCount = 0;
		}
	}
}
