using System.Collections.Generic;

/// <summary>
/// A queue that keeps at most Limit items, dropping the oldest when a new one comes in.
/// </summary>
public class FixedSizedQueue<T>
{
    private readonly Queue<T> queue = new Queue<T>();

    public int Limit { get; set; }

    public FixedSizedQueue(int limit)
    {
        Limit = limit;
    }

    /// <summary>
    /// Adds an item and returns the items dropped to stay within Limit.
    /// </summary>
    public List<T> Enqueue(T item)
    {
        var dropped = new List<T>();
        queue.Enqueue(item);
        while (queue.Count > Limit)
        {
            dropped.Add(queue.Dequeue());
        }
        return dropped;
    }
}
