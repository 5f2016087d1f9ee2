using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif 

public class ScriptableTest : ScriptableObject {
	public int A;
}
