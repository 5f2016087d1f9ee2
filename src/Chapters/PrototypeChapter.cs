/*
 * Runs an endless wave. It hides the ground collider, adds a platform and cuts the scanner's
 * WaitTime to 0.1 s, then spawns the wave's entries repeatedly while the player has HP. End
 * restores the scanner time and ground collider, which needs MainWaveLogic to have run first so
 * that scanner is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrototypeChapter : Chapter {
    
    private ScannerLost scanner;
    private float originalWaitTime;

    public override IEnumerator MainWaveLogic(Wave w) {
        Board.Current.GroundCollider.SetActive(false);
        var platformGO = Instantiate(platform);
        platformGO.transform.parent = transform;
        scanner = GUIManager.Instance.GetComponent<ScannerLost>();
        originalWaitTime = scanner.WaitTime;
        scanner.WaitTime = 0.1f;
        // HP is checked only after a full pass through the entries.
        while (Player.Instance.HP > 0) {
            for (int i = 0; i < w.Spawns.Count; ++i) {
                yield return new WaitForSeconds(w.Spawns[i].Delay);
                var cur = Spawn(w, i);
                var enemy = cur.GetComponent<Enemy>();
                if (enemy != null)
                    AddEnemy(enemy);
            }
        }
    }
    
    
    public override void End(Stage.EndState state)
    {
        ResetGameManger();
        base.End(state);
    }

    /// <summary>
    /// Replaces the base tracking: each enemy just gets a DeathReporter, added only when it has
    /// none, so repeated calls do not stack components.
    /// </summary>
    public override void AddEnemy(Enemy e) {
        if (!e.gameObject.GetComponent<DeathReporter>()) {
            e.gameObject.AddComponent<DeathReporter>();
        }
    }
    
    public void ResetGameManger()
    {
        scanner.WaitTime = originalWaitTime;
        Board.Current.GroundCollider.SetActive(true);
    }
}
