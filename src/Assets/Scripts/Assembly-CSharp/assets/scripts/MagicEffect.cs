/*
 * Acts as the base for player-triggered magic effects, working in three phases. Use runs LocalSide
 * on the caster's machine and then sends the effect through user.network.MagicEffect. ServerSide
 * and ClientSide are the overridable hooks that subclasses fill in. The base ServerSide resets the
 * caster's NetworkmagicFiller to zero, so overrides keep that reset only when they call base.
 * ShowEvent builds the on-screen notice of who used which effect on whom.
 */
using System;
using UnityEngine;

public class MagicEffect : MonoBehaviour
{
	public enum Target
	{
		All,
		Single,
		None
	}

	public enum Type
	{
		None,
		Death,
		Health,
		Retarget,
		Weapon,
		WeaponReset,
		OneKill,
		Splash,
		Star,
		Trap,
		TacticalTrap
	}

	public Type type;

	/// <summary>
	/// LocalSide runs before the network call, so local effects happen without waiting for a round
	/// trip.
	/// </summary>
	public virtual void Use(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		LocalSide(user, position, direction, target);
		user.network.MagicEffect(this, user, position, direction, target);
	}

	public virtual void LocalSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
	}

	public virtual void ServerSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		user.network.NetworkmagicFiller = 0f;
	}

	public virtual void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
	}

	public void ShowEvent(Player user, GameObject target, Target targetType = Target.None)
	{
		try
		{
			string playerName = user.network.playerName;
			if (user == Player.Instance)
			{
				playerName = "You";
			}
			// In a two-player game, an untargeted effect is reported as aimed at the other player.
			// If no target was given, the first player whose object differs from the user's is
			// chosen.
			if (targetType == Target.None && NetworkPlayer.players.Count == 2)
			{
				targetType = Target.Single;
				if (target == null)
				{
					target = NetworkPlayer.players.Find((NetworkPlayer p) => p.gameObject != user.gameObject).gameObject;
				}
			}
			if (targetType == Target.None)
			{
				MultiplayerGUI.instance.magicEventGUI.Show(playerName, this, string.Empty);
				return;
			}
			Player player = (target ? target.GetComponent<Player>() : null);
			// A Single target type without a Player component on the target is reported as All.
			if (targetType == Target.Single && player != null)
			{
				if (player == Player.Instance)
				{
					MultiplayerGUI.instance.magicEventGUI.Show(playerName, this, "You");
				}
				else
				{
					MultiplayerGUI.instance.magicEventGUI.Show(playerName, this, player.network.playerName);
				}
			}
			else
			{
				MultiplayerGUI.instance.magicEventGUI.Show(playerName, this, "All");
			}
		}
		catch (Exception exception)
		{
			// Errors are logged instead of thrown, so a failed notice does not stop the rest of
			// the calling effect.
			Debug.LogError(exception);
		}
	}
}
