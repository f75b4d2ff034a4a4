namespace Shared.Disposables
{
    /// <summary>
    /// An abstract type that can be used to construct disposable objects which invoke a delegate exactly
    /// once across across any number of threads, or simply invoke a delegate when disposed.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the contextual data that should be made available to the <see cref="DisposeAsync(T)" />
    /// method.
    /// </typeparam>
    public abstract class SingleAsyncDisposable<T> : IAsyncDisposable
    {
        // Represents the user's dispose delegate, bound to an initial context.
        private readonly BoundAsyncActionField<T> context;

        // A task that completes once the `DisposeAsync` logic has finished.
        private readonly TaskCompletionSource<object?> tcs = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleAsyncDisposable{T}" /> class, with the specified <paramref name="context" /> which will
        /// be available in the dispose delegate.
        /// </summary>
        /// <param name="context">A piece of contextual state which should be made available to <see cref="DisposeAsync(T)" />.</param>
        protected SingleAsyncDisposable(T context)
            => this.context = new BoundAsyncActionField<T>(DisposeAsync, context);

        /// <summary>
        /// Gets a value indicating whether <see cref="DisposeAsync()" /> was at least Interlocked.Exchanged once.
        /// </summary>
        /// <value>
        /// <c>true</c> if dispose was started; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposeStarted => context.IsEmpty;

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed => tcs.Task.IsCompleted;

        /// <summary>
        /// Gets a value indicating whether this instance is disposing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposing; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposing => IsDisposeStarted && !IsDisposed;

        /// <summary>
        /// Perform the user's dispose logic with the <paramref name="context">provided context</paramref>.
        /// </summary>
        protected abstract ValueTask DisposeAsync(T context);

        /// <inheritdoc/>
        public async ValueTask DisposeAsync()
        {
            // Exactly one caller receives the bound action; every other caller gets null.
            var contextOrNull = context.TryGetAndUnset();

            // Losing callers wait until the winner's logic finishes. tcs always gets a result, so
            // only the winner sees an exception.
            if (contextOrNull is null)
            {
                // Someone else already set the value before us.
                await tcs.Task.ConfigureAwait(false);
                return;
            }

            try
            {
                // The logic must not await DisposeAsync() on this instance, because that call
                // would wait on tcs, which completes only after this await.
                await contextOrNull.InvokeAsync()
                    .ConfigureAwait(false);
            }
            finally
            {
                // In finally so that waiting callers are released even when the logic throws.
                tcs.TrySetResult(null);
            }
        }

        /// <summary>
        /// Attempts to atomically update the context bound to this instance's action.
        /// </summary>
        /// <param name="contextUpdater">
        /// A function that can take the existing context and produce a context that is appropriate to be
        /// bound.
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the action and context were updated; otherwise, <see langword="false" />.
        /// </returns>
        protected bool TryUpdateContext(Func<T, T> contextUpdater) =>
            context.TryUpdateContext(contextUpdater);
    }
}
