/*
 * Gives a GameObject a key/value store and keeps a static registry of these components, grouped by
 * their id. Awake copies the serialized pairs into the parameters dictionary, then registers the
 * component under its id. OnDestroy removes it from that group, and Find looks a group up. The
 * extension methods reach the store through a GameObject, and DataSet adds the component when it
 * is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectData : MonoBehaviour {
    /// <summary>
    /// Shared by every instance. A group's list is created on its first registration and stays in
    /// the dictionary even after it becomes empty.
    /// </summary>
    public static Dictionary<string, List<ObjectData>> Objects = new Dictionary<string, List<ObjectData>>();
    public string id;
    public List<KeyValue> parametersInternal = new List<KeyValue>();
    public Dictionary<string, object> parameters = new Dictionary<string, object>();

    [System.Serializable]
    public class KeyValue {
        public string Key;
        public object Value;


        public KeyValue(string key, object val) {
            Key = key;
            Value = val;
        }
    }

    public void Awake() {
        foreach (KeyValue kv in parametersInternal) {
            // Dictionary.Add throws on a duplicate key, so two entries with the same Key make
            // Awake fail here, before the component is registered.
            parameters.Add(kv.Key, kv.Value);
        }

        // Components without an id keep their parameters but are never registered, so Find cannot
        // return them.
        if (id == null)
            return;

        if (!Objects.ContainsKey(id)) {
            Objects.Add(id, new List<ObjectData>());
        }

        Objects[id].Add(this);
    }
    
    public void OnDestroy() {
        if (id == null)
            return;

        Objects[id].Remove(this);
    }

    /// <summary>
    /// One shared list instance is returned for every unknown id.
    /// </summary>
    private static List<ObjectData> emptyList = new List<ObjectData>();
    public static List<ObjectData> Find(string id) {
        if (!Objects.ContainsKey(id))
            return emptyList;

        return Objects[id];
    }

    public T Get<T>(string param) {
        // Throws when the key is missing, and also when the boxed value is not exactly T. For
        // example, a stored int read as long fails on unboxing.
        return (T)parameters[param];
    }

    public bool Exists(string param) {
        return parameters.ContainsKey(param);
    }

    public bool Get<T>(string param, out T val) {
        object valObj;
        // A missing key gives false and default(T). A present key holding the wrong type still
        // throws on the cast.
        bool ret = parameters.TryGetValue(param, out valObj);
        if (ret)
            val = (T)valObj;
        else
            val = default(T);

        return ret;
    }

    public void Set<T>(string param, T val) {
        if (parameters.ContainsKey(param))
            parameters[param] = val;
        else
            parameters.Add(param, val);
    }
}

public static class ObjectDataExtender {
    public static bool DataExists(this GameObject go, string param) {
        ObjectData od = go.GetComponent<ObjectData>();
        if (od == null)
            return false;

        return od.Exists(param);
    }

    public static bool DataGet<T>(this GameObject go, string param, out T val) {
        ObjectData od = go.GetComponent<ObjectData>();
        if (od == null) {
            val = default(T);
            return false;
        }

        return od.Get<T>(param, out val);
    }

    public static void DataSet<T>(this GameObject go, string param, T val) {
        ObjectData od = go.GetComponent<ObjectData>();
        // The component is created on demand, so DataSet always has a store to write into.
        if (od == null)
            od = go.AddComponent<ObjectData>();

        od.Set<T>(param, val);
    }
}
