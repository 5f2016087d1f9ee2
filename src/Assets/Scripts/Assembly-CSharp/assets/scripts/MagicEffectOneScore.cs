/*
 * Changes scores on the server: the caster gains one kill and every other player loses two. Each
 * client plays Ting if it is the caster and Tong otherwise.
 */
using UnityEngine;

public class MagicEffectOneScore : MagicEffect
{
	public AudioClip Ting;

	public AudioClip Tong;

	public override void ServerSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		base.ServerSide(user, position, direction, target);
		foreach (NetworkPlayer player in NetworkPlayer.players)
		{
			if (player == user.network)
			{
				player.AddKills(1);
			}
			else
			{
				player.AddKills(-2);
			}
		}
	}

	public override void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		ShowEvent(user, null, Target.All);
		if (user == Player.Instance)
		{
			Extender.Play(Ting, 1f, 0f, 1f);
		}
		else
		{
			Extender.Play(Tong, 1f, 0f, 1f);
		}
	}
}
