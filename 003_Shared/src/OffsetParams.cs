/*
 * Carries checked skip and take values for offset paging, optionally with a sort key and
 * direction, and formats them for logs.
 */
using JetBrains.Annotations;

namespace Shared;

[PublicAPI]
public class OffsetParams
{
    /// <summary>
    /// Any call from code fails to compile, which leaves the checked constructor as the path for
    /// callers.
    /// </summary>
    [Obsolete("Use OffsetParams(int offset, int count) constructor instead", error: true)]
    public OffsetParams() { }
    
    public OffsetParams(int offset, int count)
    {
        // Zero is allowed for both values, so an offset of 0 with a count of 0 is a valid empty
        // window.
        if (offset < 0)
        {
            throw new ArgumentException($"Offset must be >= 0 (Offset={offset})");
        }
        
        if (count < 0)
        {
            throw new ArgumentException($"Count must be >= 0 (Count={count})");
        }
        
        Offset = offset;
        Count = count;
    }
    
    public int Offset { get; set; }
    public int Count { get; set; }

    public override string ToString()
    {
        // For example, Offset 20 and Count 10 give "From 20 take 10 (to 30)".
        return $"From {Offset} take {Count} (to {Offset + Count})";
    }
}

/// <summary>
/// T must be a value type, such as an enum naming a sort column. By and Asc only describe the sort,
/// and AsOffset uses just Offset and Count.
/// </summary>
[PublicAPI]
public sealed class OffsetSortParams<T> : OffsetParams where T : struct
{
    [Obsolete("Use OffsetSortParams(int offset, int count, T sortBy, bool asc) constructor instead", error: true)]
    public OffsetSortParams() { }
    
    public OffsetSortParams(int offset, int count, T by, bool asc) : base(offset, count)
    {
        By = by;
        Asc = asc;
    }
    
    public T By { get; set; }
    public bool Asc { get; set; }

    public override string ToString()
    {
        // Appends to the base text, for example ", sort by Name desc" when Asc is false.
        return $"{base.ToString()}, sort by {By} {(Asc ? "asc" : "desc")}";
    }
}
