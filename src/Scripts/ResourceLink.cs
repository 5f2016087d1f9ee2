/*
 * Serializable reference to an asset in a Resources folder, loaded by path on demand. The stored
 * project path is turned into a Resources path once, kept in actualPath and reused by synchronous
 * and asynchronous loads. When preload is set, Prefab returns the serialized preloaded object
 * instead.
 */
using UnityEngine;

[System.Serializable]
public class ResourceLink {
    [SerializeField]
    protected string path;
    [SerializeField]
    protected string guid;

    protected string actualPath = null;
    [SerializeField]
    protected bool preload = false;
    [SerializeField]
    protected Object preloaded;

    public string GUID
    {
        get
        {
            return this.guid;
        }   
    }
    public virtual T Prefab<T>() where T:Object{
        if(preload)
            return (T)preloaded;
        if(actualPath == null)
            GeneratePath();
        T obj = Resources.Load(actualPath) as T;
        
        return obj;
    }

    public virtual ResourceRequest AsyncLoad<T>() where T:Object
    {
        if (actualPath == null)
            GeneratePath();
        ResourceRequest result = Resources.LoadAsync<T>(actualPath);
        return result;
    }
    public virtual void Preload()
    {
        Prefab<Object>();
    }
    public virtual void GeneratePath()
    {
        // Example: Assets/Resources/UI/Button.prefab becomes UI/Button; everything from the last
        // dot onward is stripped.
        actualPath = path.Replace("Assets/Resources/", string.Empty);
        int dotIndex = actualPath.LastIndexOf('.');
        if (dotIndex>=0)
        {
            actualPath = actualPath.Substring(0, dotIndex);
        }
    }
}
