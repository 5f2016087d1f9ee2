/*
 * Boss variant that targets the player and alternates random attacks with three summon phases,
 * triggered below 80%, 60% and 40% of full health. Each phase hides the turret, launches a backup
 * wave, and waits until at most one enemy is alive before waking.
 */
using System.Collections;
using UnityEngine;
public class TurretBossAI : TurretAI
{
	public TurretWave[] BackupWaves;

	public void Start()
	{
		turret.Target = Player.Instance.transform;
		Add(MainLogic());
	}

	public IEnumerator MainLogic()
	{
		int waveIndex = 0;
		Destroyable dest = creature.dest;
		while (gameObject)
		{
			// The index advances once per phase, so a large hit triggers later phases on later
			// passes.
			if ((waveIndex == 0 && dest.HP / dest.FullHP < 0.8f) || (waveIndex == 1 && dest.HP / dest.FullHP < 0.6f) || (waveIndex == 2 && dest.HP / dest.FullHP < 0.4f))
			{
				yield return HideAndSummon(waveIndex);
				waveIndex++;
			}
			yield return creature.AttackRandom(Player.Instance.transform);
		}
	}

	public IEnumerator HideAndSummon(int index)
	{
		Hidden = true;
		yield return Hide();
		yield return Summon(Instantiate(BackupWaves[index]));
		while (Chapter.Current.EnemiesAlive() > 1)
		{
			yield return new WaitForSeconds(0.5f);
		}
		yield return turret.WakeUp(0f, 0f);
	}

	private IEnumerator Summon(TurretWave wave)
	{
		Chapter.Current.StartCoroutine(Chapter.Current.MainWaveLogic(wave));
		// Waits for the first spawn's delay plus half a second.
		yield return new WaitForSeconds(wave.Spawns[0].Delay + 0.5f);
	}
}
