/*
 * Logging helpers that flatten their arguments into one space-separated string for Unity's Debug
 * log. Format recurses into arrays, dictionaries and other enumerables, writing them in braces.
 * Log, LogC and LogError use Format, while LogWarning builds its own string and expands arrays
 * only one level. When the first argument is a UnityEngine.Object, it becomes the log context, so
 * selecting the console entry highlights that object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class DebugEx
{

    public static void Log(params object[] objects)
    {
        LogC(Color.white, objects);
    }
    public static string Format(Color color, params object[] objects)
    {
        StringBuilder sb = new StringBuilder();
        // A null params array, as from Format(c, null), returns "null" with no trailing space.
        if (objects == null) { return "null"; }
        foreach (object obj in objects)
        {
            if (obj == null) { sb.Append("null "); continue; }
            Type type = obj.GetType();
            // Strings are handled before the enumerable branches so they are not split into
            // characters.
            if (obj is string) { sb.Append(obj); sb.Append(" "); continue; }
            if (type.IsArray)
            {
                Array arr = obj as Array;
                if (obj == null) { sb.Append(obj); sb.Append(" "); continue; }
                sb.Append('{');
                for (int i = 0; i < arr.Length; i++)
                {
                    if (i > 0) { sb.Append(','); }
                    // Each element is formatted on its own and keeps its trailing space. For
                    // example, Format(c, new[]{1,2}, "a") gives "{1 ,2 }a ", with no space after
                    // the closing brace.
                    sb.Append(Format(color, arr.GetValue(i)));
                }
                sb.Append('}');

            }
            else if (obj is System.Collections.IDictionary)
            {
                sb.Append('{');
                bool isFirst = true;
                var map = obj as IDictionary;
                if (map == null) { sb.Append(obj); sb.Append(" "); continue; }
                foreach (var key in map.Keys)
                {
                    if (!isFirst) { sb.Append(" , "); }
                    isFirst = false;
                    sb.Append(Format(color, key));
                    sb.Append(':');
                    // Keys go through Format but values use plain ToString, so a dictionary
                    // mapping "a" to 1 gives "{a :1}".
                    sb.Append(map[key]);
                }
                sb.Append('}');
            }
            else if (obj is IEnumerable)
            {
                // Lists and other enumerables that are not dictionaries use the same
                // brace-and-comma form as arrays.
                var enu = obj as IEnumerable;
                if (enu == null) { sb.Append(obj); sb.Append(" "); continue; }
                sb.Append('{');
                bool isFirst = true;
                var enumtor = enu.GetEnumerator();
                while (enumtor.MoveNext())
                {
                    if (!isFirst) { sb.Append(','); }
                    sb.Append(Format(color, enumtor.Current));
                    isFirst = false;
                }
                sb.Append('}');
            }
            else
            {
                sb.Append(obj);
                sb.Append(" ");
            }
        }
        return sb.ToString();
    }

    public static void LogC(Color color, params object[] objects)
    {
        string value = Format(color, objects);
        if (objects.Length > 0 && objects[0] is UnityEngine.Object)
        {
            Debug.Log(value, objects[0] as UnityEngine.Object);
        }
        else
        {
            Debug.Log(value);
        }

    }
    public static void LogError(params object[] objects)
    {
        string value = Format(Color.red, objects);
        if (objects.Length > 0 && objects[0] is UnityEngine.Object)
        {
            Debug.LogError(value, objects[0] as UnityEngine.Object);
        }
        else
        {
            Debug.LogError(value);
        }
    }

    public static void LogWarning(params object[] objects)
    {
        // Arrays are expanded into space-separated elements with no braces or recursion. Other
        // values, lists included, are appended with ToString.
        StringBuilder sb = new StringBuilder();
        foreach (object obj in objects)
        {
            if (obj == null) { sb.Append("null "); continue; }
            Type type = obj.GetType();
            if (type.IsArray)
            {
                IEnumerable arr = obj as IEnumerable;

                foreach (var arg in arr)
                {
                    sb.Append(arg);
                    sb.Append(" ");
                }
            }
            else
            {
                sb.Append(obj);
                sb.Append(" ");
            }
        }
        if (objects.Length > 0 && objects[0] is UnityEngine.Object)
        {
            Debug.LogWarning(sb.ToString(), objects[0] as UnityEngine.Object);
        }
        else
        {
            Debug.LogWarning(sb.ToString());
        }
    }
}
