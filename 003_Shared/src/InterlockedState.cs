namespace Shared;

public static class InterlockedState
{
    /// <summary>
    /// Stores transform(current) by compare-exchange, retrying with the new current state when
    /// another thread changed it first. transform may run several times. Returns the state this
    /// call stored.
    /// </summary>
    public static T Apply<T>(ref T state, Func<T, T> transform) where T : class?
    {
        while (true)
        {
            var current = Volatile.Read(ref state);
            var updated = transform(current);

            if (ReferenceEquals(Interlocked.CompareExchange(ref state, updated, current), current))
                return updated;
        }
    }
}
