/// <summary>
/// Pairs an item with a float key; Compare orders ascending by the key, returning 0 on equal keys,
/// for use as a sort comparison.
/// </summary>
public struct FloatTuple<T>
{
    public float floatValue;
    public T item;

    public FloatTuple(float floatValue, T item)
    {
        this.floatValue = floatValue;
        this.item = item;
    }

    public static int Compare(FloatTuple<T> a, FloatTuple<T> b)
    {
        if (a.floatValue == b.floatValue)
        {
            return 0;
        }
        return a.floatValue > b.floatValue ? 1 : -1;
    }
}
