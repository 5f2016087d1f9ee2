using UnityEngine;
using Xunit;

public class EffectsTests : EngineTest
{
	[Fact]
	public void J42_ACreatureGridsInAtItsSpawnAndGridsOutAtItsDeath()
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		GameObject go = new GameObject("Ogger");
		go.SetActive(false);
		Destroyable dest = go.AddComponent<Destroyable>();
		dest.FullHP = 10f;
		Ogger ogger = go.AddComponent<Ogger>();
		ogger.dest = dest;
		ogger.animatorRoot = go.transform;
		ogger.hitAnimations = ogger.deadAnimations = ogger.wakeAnimations = 0;
		MeshRenderer body = Prefabs.Add<MeshRenderer>("Body", go);
		body.material = new Material(Shader.Find("Mobile/Diffuse"));
		go.AddComponent<GridEffectNew>();
		go.SetActive(true);
		EngineHost.RunFrames(1);
		Assert.Empty(body.GetComponents<UVMover>());

		ogger.StartCoroutine(ogger.WakeUp(0f));
		EngineHost.RunSeconds(1.2f);
		Material skin = body.materials[0];
		Assert.Equal("Mobile/Circle Masked Blend Bumped Diffuse", skin.shader.name);
		Assert.InRange(skin.GetFloat("_Mask"), 0.3f, 0.7f);
		Assert.NotEqual(Vector2.zero, skin.GetTextureOffset("_MainTexOver"));
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(1f, skin.GetFloat("_Mask"));
		Assert.Equal("Mobile/Diffuse", body.materials[0].shader.name);
		Assert.Empty(body.GetComponents<UVMover>());

		EngineHost.RunSeconds(3.5f);
		dest.TakeDamage(null, 10f, null);
		EngineHost.RunSeconds(2f);
		GridEffectNew gridOut = go.GetComponents<GridEffectNew>()[1];
		Assert.True(gridOut.Reverse);
		Assert.Equal("GridOutMat", gridOut.material.name);
		Assert.InRange(body.materials[0].GetFloat("_Mask"), 0.3f, 0.7f);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Effect(Clone)");
		EngineHost.RunSeconds(1.1f);
		Assert.True(go == null);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Effect(Clone)");
	}

	[Fact]
	public void AnimationSpeedSyncLetsACreatureMoveOnlyInItsWalkingStates()
	{
		GameObject go = new GameObject("Walker");
		go.SetActive(false);
		go.transform.SetParent(new GameObject("Board").transform, false);
		Creature creature = go.AddComponent<Creature>();
		creature.dest = go.AddComponent<Destroyable>();
		creature.animator = go.AddComponent<Animator>();
		creature.move = go.AddComponent<MovementScript>();
		creature.move.speed = 2f;
		go.AddComponent<AnimationSpeedSync>().Ratio = 1f;
		go.SetActive(true);
		Vector3 target = new Vector3(0f, 0f, 10f);

		creature.StartCoroutine(creature.move.MovementTo(target));
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(go.transform.position.z, 0f, 0.05f);

		creature.StopAllCoroutines();
		creature.StartCoroutine(creature.Run(target));
		EngineHost.RunSeconds(1f);
		Assert.InRange(go.transform.position.z, 1.9f, 2.1f);
	}
}
