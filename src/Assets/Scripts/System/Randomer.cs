using UnityEngine;

// Game-side random helpers. Chances are percentages (0-100); UnityEngine.Random keeps them seedable,
// a System.Random passed in keeps an AI's own sequence.
public static class Randomer
{
    public static bool Chance(float percent)
    {
        return percent >= 100f || Random.value * 100f < percent;
    }

    public static bool Chance(System.Random random, float percent)
    {
        return random.NextDouble() * 100.0 < percent;
    }

    // Index picked with probability proportional to its weight (negative weights count as 0).
    public static int Gen(params float[] weights)
    {
        return Pick(weights, Random.value);
    }

    public static int Gen(System.Random random, float[] weights)
    {
        return Pick(weights, (float)random.NextDouble());
    }

    public static int Range(int min, int maxExclusive)
    {
        return Random.Range(min, maxExclusive);
    }

    static int Pick(float[] weights, float roll)
    {
        float total = 0;
        foreach (float w in weights)
        {
            total += Mathf.Max(w, 0f);
        }
        if (total <= 0)
        {
            return Mathf.Min((int)(roll * weights.Length), weights.Length - 1);
        }
        roll *= total;
        for (int i = 0; i < weights.Length; i++)
        {
            float w = Mathf.Max(weights[i], 0f);
            if (w > 0 && roll < w)
            {
                return i;
            }
            roll -= w;
        }
        for (int i = weights.Length - 1; ; i--)
        {
            if (weights[i] > 0)
            {
                return i;
            }
        }
    }
}
