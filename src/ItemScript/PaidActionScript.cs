/*
 * Charges the current user's gems and starts a cooldown, then spawns a Prefab copy parented to the
 * player at zero local position. CanDo gates every Do overload.
 */
using UnityEngine;

public partial class PaidActionScript : MonoBehaviour, ActionScript {

	public int Currency;

	public float Cooldown;

	float lastAttack;

	public void Awake ()
	{
		// Starting at minus Cooldown lets the first use pass at once: Cooldown 3 gives -3 + 3 = 0.
		lastAttack = -Cooldown;
	}

	public void Do()
	{
		Do(transform);
	}

	public void Do(Transform transform)
	{
		if (CanDo())
		{ 
			User.Current.Gems-=Currency;
			lastAttack = Time.time;
			Action(transform);
		}
	}

	public void Do(Vector3 direction)
	{
		// The direction is ignored; this takes the same path as Do().
		Do();
	}

	public virtual bool CanDo()
	{
		if (!GameManager.InBattle) return false;
		if (lastAttack + Cooldown > Time.time) return false;
		if (User.Current.Gems < Currency) return false;
		return true;	
	}

	public virtual void Action(Transform transform)
	{
		GameObject obj = (GameObject)Instantiate(Prefab);
		obj.transform.parent = GameManager.Instance.Player.transform;
		obj.transform.localScale = Prefab.transform.localScale;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localPosition = Vector3.zero;
	}
}
