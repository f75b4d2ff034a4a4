/*
 * Adapts an IDisposable to IAsyncDisposable by calling Dispose synchronously inside DisposeAsync.
 * An exception from Dispose is carried by the returned ValueTask.
 */
namespace Shared.Disposables
{
    public static class DisposableExtensions
    {
        public static IAsyncDisposable ToAsyncDisposable(this IDisposable @this)
        {
            return new AsyncDisposableWrapper(@this);
        }

        private sealed class AsyncDisposableWrapper(IDisposable disposable) : IAsyncDisposable
        {
            public async ValueTask DisposeAsync()
            {
                disposable.Dispose();
            }
        }
    }
}
