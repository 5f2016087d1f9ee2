/*
 * Extension methods that invoke a multicast delegate's subscribers one at a time. Each exception
 * is caught and logged with Debug.LogError, so a failing subscriber does not stop the ones after
 * it. CollectCall combines the boolean results with AND.
 */
using System;
using UnityEngine;

public static class ActionExtender {
    public static void SafeCall(this Action caller)
    {
        // caller must not be null, because calling GetInvocationList on null throws
        // NullReferenceException.
        Delegate[] list = caller.GetInvocationList();

        foreach (Delegate method in list)
        {
            Action m = method as Action;
            try
            {
                m();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    public static void SafeCall<T>(this Action<T> caller, T arg)
    {
        Delegate[] list = caller.GetInvocationList();

        foreach (Delegate method in list)
        {
            Action<T> m = method as Action<T>;
            try
            {
                m(arg);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
    public static bool CollectCall<T>(this Func<T, bool> caller, T arg)
    {
        // Starts true, so a subscriber that throws leaves the result unchanged. For example,
        // results true, throw, false give false, while true, throw gives true.
        bool flag = true;
        Delegate[] list = caller.GetInvocationList();

        foreach (Delegate method in list)
        {
            Func<T, bool> m = method as Func<T, bool>;
            try
            {
                flag &= m(arg);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        return flag;
    }
    public static void SafeCall<T, T2>(this Action<T, T2> caller, T arg, T2 arg2)
    {
        Delegate[] list = caller.GetInvocationList();

        foreach (Delegate method in list)
        {
            Action<T, T2> m = method as Action<T, T2>;
            try
            {
                m(arg, arg2);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
