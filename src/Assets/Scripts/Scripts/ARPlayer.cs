/*
 * Keeps the first awakened ARPlayer in the static Instance along with its player and camera
 * references; any later copy destroys its own GameObject.
 */
using UnityEngine;

#pragma warning disable 649 // Неинициализированное поле


public class ARPlayer : MonoBehaviour
{
	public static ARPlayer Instance;
	public Player player;
	public Camera realCamera;
	public Camera zoomCamera;

	public void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			Instance = this;
		}
	}
}
