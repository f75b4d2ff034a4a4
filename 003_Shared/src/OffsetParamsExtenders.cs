/*
 * Applies an OffsetParams window to a query: it skips Offset rows, then takes Count.
 */
namespace Shared;

public static class OffsetParamsExtenders
{
    public static IQueryable<T> AsOffset<T>(this IQueryable<T> query, OffsetParams offsetParams)
    {
        return query.Skip(offsetParams.Offset).Take(offsetParams.Count);
    }
}
