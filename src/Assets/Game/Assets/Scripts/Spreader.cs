/*
 * Base for spawn strategies tied to one Arcade: Runner is the spawning coroutine and NextPrefab
 * picks each enemy.
 */
using System.Collections;

public abstract class Spreader
{
    protected Arcade arcade;

    public Spreader(Arcade arcade)
    {
        this.arcade = arcade;
    }

    public abstract IEnumerator Runner();
    public abstract Enemy NextPrefab();
    public virtual void OnGUI() { }
}
