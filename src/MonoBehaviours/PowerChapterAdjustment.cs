/*
 * Adds the game's difficulty spawn-delay offset to the enemy spawns in a chapter's waves,
 * recursing into parallel waves. AdjustChapter first replaces the chapter's waves with the result
 * of CopyWaves, then adjusts them. The first enemy spawn met in the whole chapter keeps its delay,
 * and later ones are shifted and clamped at zero.
 */
using UnityEngine;

public class PowerChapterAdjustment : MonoBehaviour
{
    public GameID game;
    /// <summary>
    /// Shared across the recursion and reset by each AdjustWaves call, so exactly one enemy spawn
    /// per chapter is skipped.
    /// </summary>
    private bool first;
    
    public void AdjustWaves(Chapter chapter)
    {
        first = true;
        DifficultyData difficulty = PowerManager.GetDifficultyData(game);
        if (difficulty == null)
        {
            Debug.LogWarning("Not difficulty data found");
        }
        foreach (Wave wave in chapter.Waves)
        {
            AdjustWave(chapter, wave, difficulty);
        }
    }

    public void AdjustWave(Chapter chapter,Wave wave, DifficultyData diff, bool isParallel = false)
    {
        foreach (WaveEntity entity in wave.Spawns)
        {
            // Non-enemy spawns, or a missing difficulty, leave delays unchanged; parallel waves
            // are still visited.
            if(diff != null && entity.Prefab.GetComponent<Enemy>())
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    // Delay 1.0 plus spawnDelay -1.5 clamps to 0, while plus 0.5 gives 1.5.
                    entity.Delay = Mathf.Clamp(entity.Delay + diff.spawnDelay, 0f, float.MaxValue);
                    if (entity.Delay < 0.1 && entity.Delay > 0.1f)
                    {
                        entity.Delay = 0.1f;
                    }
                }
            }
        }

        if(wave.ParallelWave != null)
        {
            AdjustWave(chapter, wave.ParallelWave, diff, true);
        }
    }

    public void AdjustChapter()
    {
        Chapter chapter = GetComponent<Chapter>();
        if (chapter)
        {
            chapter.Waves = chapter.CopyWaves();
            AdjustWaves(chapter);
        }
        else
        {
            Debug.LogError("Chapter not found.");
        }
    }
}
