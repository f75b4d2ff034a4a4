namespace Shared.Disposables
{
    /// <summary>
    /// An abstract type that can be used to construct disposable objects which invoke a delegate exactly
    /// once across across any number of threads, or simply invoke a delegate when disposed.
    /// 
    /// <see cref="Dispose" /> of this implementation of <see cref="IDisposable" /> never
    /// waits for a disposal started by another caller. To wait for any disposal logic to complete, the user
    /// should dispose, then wait for any <see cref="SemaphoreSlim" /> to release which the user is
    /// expected to make concurrently with the dispose logic delegate.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the contextual data that should be made available to the <see cref="Dispose(T)" />
    /// method.
    /// </typeparam>
    public abstract class SingleNonblockingDisposable<T> : IDisposable
    {
        // Represents the user's dispose delegate, bound to an initial context.
        private readonly BoundActionField<T> context;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleNonblockingDisposable{T}" /> class, with the specified <paramref name="context" /> which will
        /// be available in the dispose delegate.
        /// </summary>
        /// <param name="context">A piece of contextual state which should be made available to <see cref="Dispose(T)" />.</param>
        protected SingleNonblockingDisposable(T context)
            => this.context = new BoundActionField<T>(Dispose, context);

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
        protected abstract void Dispose(T context);

        /// <inheritdoc/>
        public void Dispose()
        {
            // A caller that gets null returns at once without waiting for a run in progress
            // elsewhere.
            var contextOrNull = context.TryGetAndUnset();
            // Exceptions from Dispose(T) propagate to this caller only.
            contextOrNull?.Invoke();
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
