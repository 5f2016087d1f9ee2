// A box a coroutine fills in for its caller (coroutines cannot have out parameters).
public class ValueHolder<T>
{
    public T value;

    public ValueHolder()
    {
    }

    public ValueHolder(T value)
    {
        this.value = value;
    }
}
