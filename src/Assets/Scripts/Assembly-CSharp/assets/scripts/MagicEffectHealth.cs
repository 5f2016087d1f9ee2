/// <summary>
/// Heals the caster by 30, up to FullHP. Every other player loses 40 HP, or is set to 10 if their
/// HP is 40 or less.
/// </summary>
public class MagicEffectHealth : MagicEffect
{
	public override void ClientSide(Player user, UnityEngine.Vector3 position, UnityEngine.Vector3 direction, UnityEngine.GameObject target)
	{
		ShowEvent(user, null, Target.All);
		if (user != Player.Instance)
		{
			if (Player.Instance.HP > 40f)
			{
				Player.Instance.HP -= 40f;
			}
			else
			{
				Player.Instance.HP = 10f;
			}
			return;
		}
		user.HP += 30f;
		if (user.HP > user.FullHP)
		{
			user.HP = user.FullHP;
		}
	}
}
