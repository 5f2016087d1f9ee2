/*
 * Turns the enemies against another player. Use shuffles the player list and picks the first
 * player other than the caster; if the caster is alone, the caster becomes the target. The server
 * makes the caster untargetable for 5 seconds. It also points every live AI at the target and
 * triples their timeScale for 5 seconds. Each enemy's HP and FullHP are doubled and stay doubled.
 * Every client plays enemy animations at 1.5 speed and cuts attack cooldowns to a third for 5
 * seconds. The target's screen also gets the uiText element.
 */
using System;

public partial class MagicEffectRetarget : MagicEffect
{
	public KAudioClip pickSound;

	public override void Use(Player user, UnityEngine.Vector3 position, UnityEngine.Vector3 direction, UnityEngine.GameObject target)
	{
		NetworkPlayer.players.Shuffle();
		foreach (NetworkPlayer player in NetworkPlayer.players)
		{
			if (player != user.network)
			{
				target = player.gameObject;
				break;
			}
		}
		if (NetworkPlayer.players.Count == 1)
		{
			target = Player.Instance.gameObject;
		}
		base.Use(user, position, direction, target);
	}

	public override void ServerSide(Player user, UnityEngine.Vector3 position, UnityEngine.Vector3 direction, UnityEngine.GameObject target)
	{
		base.ServerSide(user, position, direction, target);
		// Every player's untargetable flag is cleared first, so only the latest caster is
		// protected.
		foreach (NetworkPlayer player in NetworkPlayer.players)
		{
			player.untargetable = false;
		}
		user.network.untargetable = true;
		user.DelayAction(5f, delegate
		{
			user.network.untargetable = false;
		});
		foreach (Enemy Enemy in Chapter.Current.Enemies)
		{
			if (Enemy && !Enemy.dead)
			{
				AI component = Enemy.GetComponent<AI>();
				if (component)
				{
					component.SetTarget(Targetable.GetTargetable(target, true));
					component.timeScale = 3f;
					component.creature.dest.HP *= 2f;
					component.creature.dest.FullHP *= 2f;
					component.DelayActionUnscaled(5f, delegate
					{
						component.timeScale = 1f;
					});
				}
			}
		}
	}

	public override void ClientSide(Player user, UnityEngine.Vector3 position, UnityEngine.Vector3 direction, UnityEngine.GameObject target)
	{
		ShowEvent(user, target, Target.Single);
		if (target == Player.Instance.gameObject)
		{
			NGUITools.AddChild(GameGUI.Instance.gameObject, uiText);
		}
		if (user == Player.Instance)
		{
			pickSound.Play();
		}
		foreach (Enemy Enemy in Chapter.Current.Enemies)
		{
			if (!Enemy || Enemy.dead)
			{
				continue;
			}
			AI component = Enemy.GetComponent<AI>();
			if (component)
			{
				component.creature.animator.speed = 1.5f;
				component.creature.attack.ForEach(delegate(AttackScript atk)
				{
					atk.MultiplyCooldown(0.333333343f);
				});
				// Multiplying the cooldowns by 3 reverses the earlier factor of 0.333333343,
				// leaving them close to their original values.
				component.DelayActionUnscaled(5f, delegate
				{
					component.creature.animator.speed = 1f;
					component.creature.attack.ForEach(delegate(AttackScript atk)
					{
						atk.MultiplyCooldown(3f);
					});
				});
			}
		}
	}
}
