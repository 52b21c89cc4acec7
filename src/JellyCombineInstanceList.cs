/// <summary>
/// Builds a singly linked list from pooled instances, appending at the tail kept in prev so each
/// add is constant time; Reset only drops references and returns nothing to the pool.
/// </summary>
public class JellyCombineInstanceList<T> where T : class
{
    private JellyCombineInstance<T> prev;
    public JellyCombineInstance<T> First;
    public int Count;

    public JellyCombineInstanceList()
    {
        Reset();
    }

    public void Reset()
    {
        prev = null;
        First = null;
        Count = 0;
    }

    public JellyCombineInstance<T> AddFrom(ReusePool<JellyCombineInstance<T>> pool)
    {
        JellyCombineInstance<T> reusable = pool.AcquireReusable();
        if (First == null)
        {
            First = reusable;
            prev = reusable;
            prev.Next = null;
        }
        else
        {
            prev.Next = reusable;
            prev = reusable;
            // Clearing Next cuts any link a reused instance still carries, so the list ends here.
            prev.Next = null;
        }
        Count++;
        return reusable;
    }
}
