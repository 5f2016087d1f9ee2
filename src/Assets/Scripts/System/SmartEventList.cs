using System;
using System.Collections.Generic;

// A chain of handlers run in ascending priority (equal priorities in the order added); the first one that
// returns true takes the event over and the rest are skipped (e.g. a weapon's death effect replaces the
// creature's default death at priority 5).
public class SmartEventList<T1, T2>
{
    readonly List<KeyValuePair<int, Func<T1, T2, bool>>> handlers = new List<KeyValuePair<int, Func<T1, T2, bool>>>();

    public void AddHandle(Func<T1, T2, bool> handler, int priority = 0)
    {
        int i = handlers.FindLastIndex(h => h.Key <= priority);
        handlers.Insert(i + 1, new KeyValuePair<int, Func<T1, T2, bool>>(priority, handler));
    }

    public void Handler(T1 a, T2 b)
    {
        foreach (KeyValuePair<int, Func<T1, T2, bool>> h in handlers.ToArray())
        {
            if (h.Value(a, b))
            {
                return;
            }
        }
    }

    public void Clear()
    {
        handlers.Clear();
    }
}
