/*
 * Normalizes a zero-based page number and a page size for paging queries.
 */
using JetBrains.Annotations;

namespace Shared;

[PublicAPI]
public sealed class PageParams
{
    public PageParams(int page, int size)
    {
        Page = Math.Max(page, 0);
        // For example, page -3 becomes 0, size 5 becomes 10 and size 5000 becomes 1000.
        Size = Math.Clamp(size, min: 10, max: 1000);
    }

    public int Page { get; }
    public int Size { get; }

    public override string ToString()
    {
        return $"Page={Page}, Size={Size}";
    }
}
