using UnityEngine;
using Xunit;

public class PoolTests : EngineTest
{
	// A scene's PoolManager holding one node for a bullet prefab with a rigidbody.
	static GameObject Pool(int max, int preallocate)
	{
		GameObject prefab = EngineHost.MakePrefab(new GameObject("Bullet"));
		prefab.AddComponent<Rigidbody>().useGravity = false;
		PoolManager manager = new GameObject("Pool").AddComponent<PoolManager>();
		manager.Nodes.Add(new PoolNode(prefab, max, preallocate));
		EngineHost.RunFrames(1);
		return prefab;
	}

	[Fact]
	public void J36_PoolReusesReturnedObjects()
	{
		GameObject prefab = Pool(10, 2);
		var first = (GameObject)PoolManager.Create(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity);
		first.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 50f);
		EngineHost.RunFrames(3);
		Assert.True(first.activeSelf);

		PoolManager.Recycle(first);
		Assert.False(first.activeSelf);
		Assert.True(first != null);

		var again = (GameObject)PoolManager.Create(prefab, new Vector3(5f, 0f, 0f), Quaternion.identity);
		Assert.Same(first, again);
		Assert.True(again.activeSelf);
		Assert.Equal(new Vector3(5f, 0f, 0f), again.transform.position);
		Assert.Equal(Vector3.zero, again.GetComponent<Rigidbody>().velocity);
		Assert.Equal(1, PoolManager.instance.Get(prefab).Active);
	}

	[Fact]
	public void AFullPoolGivesNothingUntilOneIsReturned()
	{
		GameObject prefab = Pool(2, 1);
		var a = (GameObject)PoolManager.Create(prefab);
		var b = (GameObject)PoolManager.Create(prefab);
		Assert.NotSame(a, b);
		Assert.Null(PoolManager.Create(prefab));

		PoolManager.Recycle(a);
		Assert.Same(a, PoolManager.Create(prefab));
	}

	[Fact]
	public void AudioLimiterAndAudioPoolKeepParallelPlaysToTheirMax()
	{
		var clip = new AudioClip("Shot", 2f);
		var sources = new AudioSource[3];
		for (int i = 0; i < sources.Length; i++)
		{
			GameObject go = new GameObject("Shot" + i);
			go.SetActive(false);
			sources[i] = go.AddComponent<AudioSource>();
			sources[i].playOnAwake = false;
			sources[i].clip = clip;
			AudioLimiter limiter = go.AddComponent<AudioLimiter>();
			limiter.Max = 2;
			limiter.ForceStopLast = false;
			go.SetActive(true);
			EngineHost.RunFrames(5);
		}
		Assert.True(sources[0].isPlaying && sources[1].isPlaying);
		Assert.False(sources[2].enabled);
		Assert.Equal(2, AudioLimiter.Players(clip));

		AudioPool pool = new GameObject("AudioPool").AddComponent<AudioPool>();
		Assert.NotNull(pool.PlayMax(clip, 2));
		Assert.NotNull(pool.PlayMax(clip, 2));
		Assert.Null(pool.PlayMax(clip, 2));
		int playing = 0;
		foreach (AudioSource s in pool.GetComponents<AudioSource>())
		{
			playing += s.isPlaying && s.clip == clip ? 1 : 0;
		}
		Assert.Equal(2, playing);
	}
}
