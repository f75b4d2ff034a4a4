namespace Shared.Disposables
{

    /// <summary>
    /// An abstract type that can be used to construct disposable objects which invoke a delegate exactly
    /// once across across any number of threads, or simply invoke a delegate when disposed.
    /// 
    /// <see cref="DisposeAsync" /> of this implementation of <see cref="IAsyncDisposable" />
    /// never waits for a disposal started by another caller. To wait for any disposal logic to complete, the
    /// user should dispose, then await any tasks which were futurized from within the disposal logic
    /// delegate.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the contextual data that should be made available to the <see cref="DisposeAsync(T)" />
    /// method.
    /// </typeparam>
    public abstract class SingleNonblockingAsyncDisposable<T> : IAsyncDisposable
    {
        // Represents the user's dispose delegate, bound to an initial context.
        private readonly BoundAsyncActionField<T> context;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleNonblockingAsyncDisposable{T}" /> class, with the specified <paramref name="context" /> which will
        /// be available in the dispose delegate.
        /// </summary>
        /// <param name="context">A piece of contextual state which should be made available to <see cref="DisposeAsync(T)" />.</param>
        protected SingleNonblockingAsyncDisposable(T context) 
            => this.context = new BoundAsyncActionField<T>(DisposeAsync, context);

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed => context.IsEmpty;

        /// <summary>
        /// Perform the user's dispose logic with the <paramref name="context">provided context</paramref>.
        /// </summary>
        protected abstract ValueTask DisposeAsync(T context);

        /// <inheritdoc/>
        public async ValueTask DisposeAsync()
        {
            // IsDisposed reads the same field, so it is true from here on, before the logic runs
            // or finishes.
            var contextOrNull = context.TryGetAndUnset();

            // Returning at once means a losing caller can finish while another caller's disposal
            // is still in progress.
            if (contextOrNull is null)
            {
                // Someone else already set the value before us (or we don't have an action/context
                // bound), so there's nothing to do since we don't need to block.
                return;
            }

            // Exceptions from the logic reach only this caller; the others have already returned.
            await contextOrNull.InvokeAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Attempts to atomically update the context bound to this instance's action.
        /// </summary>
        /// <param name="contextUpdater">
        /// A function that can take the existing context and produce a context that is appropriate to be
        /// bound.
        /// </param>
        /// <returns>
        /// <c>true</c> if the action and context were updated; otherwise, <c>false</c>.
        /// </returns>
        protected bool TryUpdateContext(Func<T, T> contextUpdater) =>
            context.TryUpdateContext(contextUpdater);
    }
}
