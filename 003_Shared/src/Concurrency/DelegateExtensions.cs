/*
 * Adapts delegates between sync and async shapes. WithResult awaits a ValueTask function and then
 * yields null as an object result. AsAsync runs a synchronous delegate inline and returns its
 * outcome as a completed ValueTask.
 */
namespace Shared.Concurrency
{
    public static class DelegateExtensions
    {
        public static Func<TArg1,ValueTask<object?>> WithResult<TArg1>(
            this Func<TArg1, ValueTask> d) =>
                async (TArg1 arg) =>
                {
                    await d(arg).ConfigureAwait(false);
                    return null;
                };

        public static Func<TArg1, ValueTask> AsAsync<TArg1>(
            this Action<TArg1> d) =>
                async (TArg1 arg) => d(arg);

        public static Func<TArg1, ValueTask<TResult>> AsAsync<TArg1, TResult>(
            this Func<TArg1, TResult> d) =>
                async (TArg1 arg) => d(arg);
    }
}
