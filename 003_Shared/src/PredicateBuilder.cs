using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Shared;

/// <summary>
/// Enables the efficient, dynamic composition of query predicates.
/// </summary>
public static class PredicateBuilder
{
    /// <summary>
    /// Creates a predicate that evaluates to true.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the expression.
    /// </typeparam>
    /// <returns>
    /// A predicate.
    /// </returns>
    [SuppressMessage("ReSharper", "ConvertClosureToMethodGroup", Justification = "Not going to work!")]
    public static Expression<Func<T, bool>> True<T>() => f => true;

    /// <summary>
    /// Creates a predicate that evaluates to false.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the expression.
    /// </typeparam>
    /// <returns>
    /// A predicate.
    /// </returns>
    [SuppressMessage("ReSharper", "ConvertClosureToMethodGroup", Justification = "Not going to work!")]
    public static Expression<Func<T, bool>> False<T>() => f => false;

    /// <summary>
    /// Combines the first predicate with the second using the logical "or".
    /// </summary>
    /// <typeparam name="T">
    /// The type of the expression.
    /// </typeparam>
    /// <param name="left">Left operand</param>
    /// <param name="right">Right operand</param>
    /// <returns>
    /// A predicate.
    /// </returns>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods")]
    public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
    {
        // ReSharper disable once InvokeAsExtensionMethod
        var invokedExpr = Expression.Invoke(right, left.Parameters);
        // Right is invoked with left's parameters, so both bodies share one lambda parameter.
        // OrElse short-circuits, so right is skipped when left is true.
        return Expression.Lambda<Func<T, bool>>(Expression.OrElse(left.Body, invokedExpr), left.Parameters);
    }

    /// <summary>
    /// Combines the first predicate with the second using the logical "and".
    /// </summary>
    /// <typeparam name="T">
    /// The type of the expression.
    /// </typeparam>
    /// <param name="left">Left operand</param>
    /// <param name="right">Right operand</param>
    /// <returns>
    /// A predicate.
    /// </returns>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods")]
    public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
    {
        // ReSharper disable once InvokeAsExtensionMethod
        var invokedExpr = Expression.Invoke(right, left.Parameters);
        // Same shape as Or, but with AndAlso. When left is false, right is never evaluated.
        return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, invokedExpr), left.Parameters);
    }
    
    /// <summary>
    /// Applies the OR expressions to the query
    /// </summary>
    /// <param name="q">IQueryable to the query</param>
    /// <param name="expressions">Array of the expressions</param>
    public static IQueryable<T> Or<T>(this IQueryable<T> q, params Expression<Func<T, bool>>[] expressions)
    {
        // Starts from False because false OR x equals x. With no expressions the filter stays
        // false, so the query returns no rows.
        var mainPredicate = False<T>();
        
        foreach (var expression in expressions)
        {
            mainPredicate = Or(mainPredicate, expression);
        }
        
        // The predicate is one expression tree, so a query provider can translate it as a whole
        // rather than filter in memory.
        return q.Where(mainPredicate);
    }
}
