/*
 * Deactivates Target when the Destroyable on this object dies.
 */
using UnityEngine;

public partial class DestroyOnDeath : MonoBehaviour
{
	public void Awake()
	{
		GetComponent<Destroyable>().DeathEvent += delegate(Weapon w, Collision cw)
		{
			Target.SetActive(false);
		};
	}
}
