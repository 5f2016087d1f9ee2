using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ToolsTests : EngineTest
{
	// A tool added while its object is off, as a scene holds it: wired before its first Awake.
	static T Tool<T>(GameObject go) where T : Component
	{
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void J43_DeveloperToolsRunWhenPutOnObjects()
	{
		var logs = new List<string>();
		System.Action<string, string> log = (kind, text) => logs.Add(text);
		EngineHost.Logged += log;

		GameObject eye = new GameObject("Camera");
		Camera camera = Tool<Camera>(eye);
		eye.AddComponent<CameraCheck>();
		RayTrace tracer = eye.AddComponent<RayTrace>();
		tracer.Resolution = 0.01f;
		tracer.lights = new Light[0];
		tracer.plane = new GameObject("Plane");
		tracer.plane.AddComponent<MeshRenderer>();
		GameObject box = new GameObject("Box");
		box.AddComponent<BoxCollider>();
		box.transform.position = new Vector3(0f, 0f, 10f);
		FPSCounter fps = eye.AddComponent<FPSCounter>();
		fps.label = new GameObject("Label").AddComponent<UILabel>();
		Transform mover = Tool<TestEasing>(new GameObject("Easing")).transform;
		Tool<TestAI>(mover.gameObject);
		mover.gameObject.AddComponent<TestingShit>();
		mover.gameObject.AddComponent<PerformanceDebug>();
		foreach (GameObject go in new[] { eye, mover.gameObject })
		{
			go.SetActive(true);
		}
		EngineHost.RunFrames(1);
		Assert.Equal(10f, camera.fieldOfView);
		Assert.Equal(1, logs.RemoveAll(l => long.TryParse(l, out long ms)));
		Assert.Equal(new[] { "Awake", "Skybox 0", "(0.0, 0.0, 0.0) (0.0, 0.0, 5.0) ", "One", "Starting Call2", "Call", "Call3", "Ended Start" }, logs);

		System.Threading.Thread.Sleep(120);
		EngineHost.RunSeconds(0.5f);
		Assert.StartsWith("FPS: [00FF00]", fps.label.text);
		Assert.InRange(mover.position.z, 2f, 3f);
		Assert.Contains("Two", logs);
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(mover.position.z, 4.8f, 5.2f);
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(mover.position.z, 2f, 3f);
		EngineHost.RunSeconds(3f);
		Assert.Equal(new[] { "Call3 end", "Call end" }, logs.FindAll(l => l.StartsWith("Call") && l.EndsWith("end")).ToArray());
		Assert.Equal(5, logs.FindAll(l => l == "Skybox 0").Count);
		Assert.Equal(270, logs.FindAll(l => long.TryParse(l, out long ms)).Count);
		Assert.Equal(0, EngineHost.ErrorCount);

		Texture2D screen = (Texture2D)tracer.plane.GetComponent<Renderer>().material.mainTexture;
		Assert.Equal(new Color(0.2f, 0f, 0f, 1f), screen.GetPixels(6, 3, 1, 1)[0]);
		Assert.Equal(Color.black, screen.GetPixels(0, 0, 1, 1)[0]);
		EngineHost.Logged -= log;
	}
}
