/*
 * Key-value store attached to an object. Add inserts or overwrites, Get casts the stored value to
 * T, and Destroy empties the map and removes the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataHolder : MonoBehaviour {

    public Dictionary<string, object> Map = new Dictionary<string, object>();
    public void Add(string key, object value)
    {
        if (Map.ContainsKey(key))
        {
            Map[key] = value;
        }
        else
        {
            Map.Add(key, value);
        }
    }

    public T Get<T>(string key)
    {
        object value;
        if (Map.TryGetValue(key, out value))
        {
            // A stored value of an incompatible type throws InvalidCastException. A missing key
            // returns default(T), for example 0 for int.
            return (T)value;
        }
        else
        {
            return default(T);
        }
    }

    public void Destroy()
    {
        Map.Clear();
        Destroy(this);
    }
}
