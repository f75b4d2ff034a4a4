using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
namespace Shared;

/// <summary>
/// Implements extentions to IQueryable type
/// </summary>
public static class LinqExtenders
{
    /// <summary>
    /// Conditionally add Where clause to IQueriable
    /// </summary>
    /// <typeparam name="T">An underlyning collection type</typeparam>
    /// <param name="query">IQueriable value (collection) </param>
    /// <param name="condition">Condition value</param>
    /// <param name="predicate">Where predicate to be applied if condition is true</param>
    /// <returns>IQueriable with appended clause or the same IQueriable</returns>
    public static IQueryable<T> AppendIf<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate)
    {
        // The predicate stays an Expression so a query provider can translate it, for example into
        // SQL.
        return condition ? query.Where(predicate) : query;
    }

    /// <summary>
    /// Appends either left or right query
    /// </summary>
    /// <typeparam name="T">An underlyning collection type</typeparam>
    /// <param name="query">IQueriable value (collection) </param>
    /// <param name="condition">Condition value</param>
    /// <param name="ifConditionTrue">Delegate invoked when condition is true</param>
    /// <param name="ifConditionFalse">Delegate invoked when condition is false</param>
    /// <returns>IQueriable with appended clause or the same IQueriable</returns>
    public static IQueryable<T> AppendIf<T>(this IQueryable<T> query, bool condition, Func<IQueryable<T>, IQueryable<T>> ifConditionTrue, Func<IQueryable<T>, IQueryable<T>>? ifConditionFalse = null)
    {
        // When the condition is false and no ifConditionFalse is given, the query is returned
        // unchanged.
        return condition ? ifConditionTrue(query) : ifConditionFalse == null ? query : ifConditionFalse(query);
    }

    /// <summary>
    /// LINQ conditional OrderBy
    /// </summary>
    /// <typeparam name="T">An underlyning collection type</typeparam>
    /// <typeparam name="V">Sorting type</typeparam>
    /// <param name="query">IQueriable value (collection) </param>
    /// <param name="sortBy">Sort key</param>
    /// <param name="asc">true - ascending, false - descending</param>
    /// <returns>Sorted query</returns>
    public static IQueryable<T> SortBy<T, V>(this IQueryable<T> query, Expression<Func<T, V>> sortBy, bool asc)
    {
        // A new OrderBy replaces any earlier ordering on the query rather than adding to it.
        return asc ? query.OrderBy(sortBy) : query.OrderByDescending(sortBy);
    }

    /// <summary>
    /// LINQ sorting
    /// </summary>
    /// <typeparam name="T">An underlyning collection type</typeparam>
    /// <typeparam name="V1">Sorting type</typeparam>
    /// <typeparam name="V2">Secondary sorting type</typeparam>
    /// <param name="query">IQueriable value (collection) </param>
    /// <param name="sortBy">Sort key</param>
    /// <param name="sortThenBy">Second sort key</param>
    /// <param name="asc">true - ascending, false - descending</param>
    /// <returns>Sorted query</returns>
    public static IQueryable<T> SortBy<T, V1, V2>(this IQueryable<T> query, Expression<Func<T, V1>> sortBy, Expression<Func<T, V2>> sortThenBy, bool asc)
    {
        // Both keys use the same direction. A mixed ascending/descending order needs the caller to
        // chain the calls.
        return asc ?
            query.OrderBy(sortBy).ThenBy(sortThenBy) :
            query.OrderByDescending(sortBy).ThenByDescending(sortThenBy);
    }

    /// <summary>
    /// Provides IEnumerable over the underlying IEumerator stream respecting the count parameter
    /// </summary>
    /// <typeparam name="T">Stream type</typeparam>
    /// <param name="enumerator">An IEumerator instance</param>
    /// <param name="count">Number of items to read from the enumerator. Must be >= 0</param>
    /// <returns>An IEnumerator enumerable</returns>
    /// <exception cref="ArgumentException">Number of items must not be negative</exception>
    public static IEnumerable<T> TakeNext<T>(this IEnumerator<T> enumerator, int count)
    {
        // Because this is an iterator, the check runs on the first MoveNext, not at the call.
        if (count < 0)
            throw new ArgumentException("Must be >=0", nameof(count));

        // count is tested before MoveNext, so once count reaches zero no extra item is pulled from
        // the shared enumerator. Swapping the operands would silently consume one item.
        while (count-- > 0 && enumerator.MoveNext())
            yield return enumerator.Current;
    }

    /// <summary>
    /// Implements yield one by one aggregate building.
    /// <para>
    /// It aggregates yielded until condition to keep it yielding returns `false`.
    /// </para>
    /// </summary>
    /// <typeparam name="AGG">Aggregate</typeparam>
    /// <typeparam name="T">Source item type</typeparam>
    /// <param name="enumerator">Source items enumerator</param>
    /// <param name="aggregate">Aggregate update delegate</param>
    /// <param name="condition">Delegate that indicates whether aggregate is still valie or processed buch needs to ne yeilded</param>
    /// <returns>An IEnumrable for all items yielded until aggregate is still considered to be good</returns>
    public static IEnumerable<T> TakeNext<T, AGG>(this IEnumerator<T> enumerator, Func<AGG, T, AGG?> aggregate, Func<AGG?, bool> condition) where AGG : class
    {
        // The first calls to condition and aggregate receive null, so condition must return true
        // for null or nothing is taken.
        AGG? agg = null;
        // condition runs before the next item is read. The item that makes it false has already
        // been yielded and stays in the current chunk.
        while (condition(agg) && enumerator.MoveNext())
        {
            agg = aggregate(agg, enumerator.Current);
            yield return enumerator.Current;
        }
    }

    /// <summary>
    /// Splits sequence into paritioned arrays based on aggregate condition
    /// </summary>
    /// <typeparam name="T">Collection item type</typeparam>
    /// <typeparam name="AGG">Aggregate state</typeparam>
    /// <param name="enumerable">Collection being processed</param>
    /// <param name="aggregate">Aggregate update delegate</param>
    /// <param name="condition">Condition delegate</param>
    /// <returns>An IEnumerable of sequence parts</returns>
    public static IEnumerable<T[]> ConditionalChunk<T, AGG> (this IEnumerable<T> enumerable, Func<AGG, T, AGG?> aggregate, Func<AGG?, bool> condition) where AGG : class
    {
        // One enumerator is shared by all chunks, so each TakeNext resumes where the previous one
        // stopped. ToArray forces a chunk to finish before the next starts. Each chunk starts
        // again with a null aggregate.
        using var enumerator = enumerable.GetEnumerator();
        while (true)
        {
            var res = enumerator.TakeNext(aggregate, condition).ToArray();
            // An empty chunk means the source is exhausted, or condition rejected null. Either way
            // enumeration ends.
            if (!res.Any())
                break;
            yield return res;
        }
    }
}
