using UnityEngine;

// Inspector marker for fields shown read-only (no editor drawer here).
[System.AttributeUsage(System.AttributeTargets.Field)]
public class ReadOnlyPropertyAttribute : PropertyAttribute
{
}
