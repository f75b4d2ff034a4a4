/*
 * Skips Page times Size rows and takes Size, so page 2 of size 10 yields rows 20 to 29.
 */
namespace Shared;

public static class PageParamsExtenders
{
    public static IQueryable<T> AsPageable<T>(this IQueryable<T> query, PageParams pageParams)
    {
        return query.Skip(pageParams.Size * pageParams.Page).Take(pageParams.Size);
    }
}
