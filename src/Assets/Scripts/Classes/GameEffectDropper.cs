/*
 * When this object's Destroyable dies, a copy of the Effect prefab is created and started with
 * this object as its starter.
 */
using UnityEngine;

public class GameEffectDropper : MonoBehaviour 
{
	public GameEffect Effect;

	public void Start()
	{
		GetComponent<Destroyable>().DeathEvent += (w, c) => {
			var effect = Instantiate(Effect);
			effect.StartEffect(gameObject);
		};
	}

	void DropEffect(Weapon w, Collision c)
	{ 
		var effect = Instantiate(Effect);
		effect.StartEffect(gameObject);
	}
}
