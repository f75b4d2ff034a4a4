using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Shared
{
    /// <summary>
    /// Implements extentions to Exception type
    /// </summary>
    public static class ExceptionExtenders
    {
        /// <summary>
        /// Traverses all nested exceptions to return a final detail
        /// </summary>
        /// <param name="e">Exception</param>
        /// <returns>Final Exception</returns>
        [return: NotNull]
        public static Exception Flatten(this Exception e)
        {
            // Returns e itself if it has no inner exception. Only the InnerException chain is
            // followed, so an AggregateException leads down its first inner only.
            while (e.InnerException is not null)
                e = e.InnerException;
            return e;
        }
    }
}
