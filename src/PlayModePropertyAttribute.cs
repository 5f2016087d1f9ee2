using UnityEngine;

// Inspector marker for fields that show their play-mode value (no editor drawer here).
[System.AttributeUsage(System.AttributeTargets.Field)]
public class PlayModePropertyAttribute : PropertyAttribute
{
}
