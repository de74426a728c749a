/// <summary>
/// A queue that keeps at most Limit items, dropping the oldest when a new one comes in.
/// </summary>
public class FixedSizedQueue<T>
{
}
