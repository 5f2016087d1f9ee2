/*
 * Small generic holders. Pair is a mutable reference pair and SPair its value-type counterpart.
 * Passer wraps a value that is either stored locally or routed through getter and setter
 * delegates. Each has a static New helper so the type arguments are inferred.
 */
using System;

public class Pair<F, S>
{

    public F First;
    public S Second;

    public Pair(F first, S second)
    {
        First = first;
        Second = second;
    }
}

public static class Pair
{
    public static Pair<F, S> New<F, S>(F first, S second)
    {
        return new Pair<F, S>(first, second);
    }
}

/// <summary>
/// As a struct, assigning an SPair copies both fields, whereas assigning a Pair shares one
/// instance.
/// </summary>
public struct SPair<F, S>
{
    public F First;
    public S Second;

    public SPair(F first, S second)
    {
        First = first;
        Second = second;
    }
}

public static class SPair
{
    public static SPair<F, S> New<F, S>(F first, S second)
    {
        return new SPair<F, S>(first, second);
    }
}

public class Passer<T>
{

    Func<T> getter;
    Action<T> setter;

    T value;

    public Passer(T val)
    {
        value = val;
    }

    public Passer(Action<T> setter, Func<T> getter)
    {
        this.setter = setter;
        this.getter = getter;
    }

    public T Value
    {
        set
        {
            // The setter delegate runs and the local field is updated as well. With no getter,
            // reads return that stored field.
            if (setter != null)
            {
                setter(value);
            }
            this.value = value;
        }
        get
        {
            if (getter != null)
            {
                return getter();
            }
            return value;
        }
    }
}

public static class Passer
{
    /// <summary>
    /// Wraps a plain value with no delegates.
    /// </summary>
    public static Passer<T> New<T>(T val)
    {
        return new Passer<T>(val);
    }

    public static Passer<T> New<T>(Action<T> setter, Func<T> getter)
    {
        return new Passer<T>(setter, getter);
    }
}
