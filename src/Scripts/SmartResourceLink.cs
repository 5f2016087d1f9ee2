/*
 * Resource link with tablet and mobile variants of one asset. GeneratePath picks the variant for
 * the current device by swapping Mobile and Tablet in the path. When the first variant loads
 * nothing, the load falls back to the other one. The switch is kept in actualPath, so later loads
 * go straight to the fallback.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SmartResourceLink:ResourceLink
{
    [SerializeField]
    protected bool smart = false;
    [SerializeField]
    protected Object preloadedMobile;

    public override T Prefab<T>()
    {
        if (preload)
        {
            if (GUIManager.IsTablet())
                return (T)preloaded;
            else
                return (T)preloadedMobile;

        }
        // Example: UI/Mobile/Menu on a tablet is tried as UI/Tablet/Menu, then, after Switch, as
        // UI/Mobile/Menu.
        T res = base.Prefab<T>();
        if (base.Prefab<T>() == null)
        {
            Switch();
            res = base.Prefab<T>();
        }
        return res;
    }

    public override void GeneratePath()
    {
        base.GeneratePath();
        if (GUIManager.IsTablet())
        {
            SetTablet();
        }
        else
        {
            SetMobile();
        }
    }

    public override ResourceRequest AsyncLoad<T>()
    {
        throw new System.Exception("Use AsyncLoadSafe");
    }

    /// <summary>
    /// Coroutine version of Prefab with the same fallback; the caller reads the final request from
    /// resHolder once the coroutine finishes.
    /// </summary>
    public IEnumerator AsyncLoadSafe<T>(ValueHolder<ResourceRequest> resHolder) where T : Object
    {
        resHolder.value = base.AsyncLoad<T>();
        while (!resHolder.value.isDone)
        {
            yield return 0;
        }

        if(resHolder.value.isDone&&resHolder.value.asset==null)
        {
            Switch();
            resHolder.value = base.AsyncLoad<T>();
            while (!resHolder.value.isDone)
            {
                yield return 0;
            }
        }

    }
    public void Switch()
    {
        if (GUIManager.IsTablet())
            SetMobile();
        else
            SetTablet();
    }
    public void SetTablet()
    {
        // Replaces every occurrence of Mobile in the path, not only a folder name.
        actualPath = actualPath.Replace("Mobile", "Tablet");
    }
    public void SetMobile()
    {
        actualPath = actualPath.Replace("Tablet", "Mobile");
    }
}
