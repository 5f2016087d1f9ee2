/*
 * On the server, kills every living enemy of the current chapter and credits each kill with its
 * score. The total score is added to the caster's kills in one step. On clients, it shows the
 * event and spawns the effect.
 */
using System;
using UnityEngine;

public partial class MagicEffectDeath : MagicEffect
{
	public override void ServerSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		base.ServerSide(user, position, direction, target);
		int num = 0;
		foreach (Enemy Enemy in Chapter.Current.Enemies)
		{
			if (Enemy && !Enemy.dead)
			{
				int score = KillScore.GetScore(Enemy.gameObject);
				// Each score is added before the kill is attempted, so a kill that throws is still
				// counted in the total.
				num += score;
				try
				{
					Enemy.Kill();
					user.network.Killed(Enemy.creature, score);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
		}
		user.network.AddKills(num);
	}

	public override void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		ShowEvent(user, null, Target.None);
		UnityEngine.Object.Instantiate(effect, new Vector3(0f, 0.4f, 0f), Quaternion.identity);
	}
}
