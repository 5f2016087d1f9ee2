/*
 * Two-step scene switch: Load stores the target and opens the SceneLoader scene. That scene's
 * Start frees memory, adds the target scene additively and destroys itself.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour {
	public static string scene;
	public void Start(){
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		Application.LoadLevelAdditive(scene);
		Destroy(gameObject);
	}

	public static void Load(string scene){
		Application.LoadLevel("SceneLoader");
		SceneLoader.scene= scene;
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
}
