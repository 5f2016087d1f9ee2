/*
 * Keeps one static table from each Point value to a transform, filled as HintPoint components are
 * enabled. HintPointConnector looks points up here by value. When two components share a value,
 * the last one enabled wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class HintPoint : MonoBehaviour
{
    public static Dictionary<Point, Transform> Points = new Dictionary<Point, Transform>();
    public Point point;

    public void OnEnable()
    {
        if (Points.ContainsKey(this.point))
        {
            // The replacement is only logged in the editor; in builds the entry is overwritten
            // silently.
            if (Application.isEditor)
            {
                Debug.Log("Replacing HintPoint " + point.ToString(), base.gameObject);
            }
            Points[point] = base.transform;
        }
        else
        {
            Points.Add(point, base.transform);
        }
    }

    public enum Point
    {
        Primary,
        Secondary,
        SwitchPrimary,
        SwitchSecondary,
        HealthBar,
        PrimaryGems,
        SecondaryGems,
        Gems,
        BottomLeft,
        CenterLeft,
        TopLeft,
        ArcadeLife,
        TopCenter,
        Center
    }
}
