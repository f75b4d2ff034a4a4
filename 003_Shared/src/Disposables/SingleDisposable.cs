namespace Shared.Disposables
{
    /// <summary>
    /// An abstract type that can be used to construct disposable objects which invoke a delegate exactly
    /// once across across any number of threads, or simply invoke a delegate when disposed.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the contextual data that should be made available to the <see cref="Dispose(T)" />
    /// method.
    /// </typeparam>
    public abstract class SingleDisposable<T> : IDisposable
    {
        // Represents the user's dispose delegate, bound to an initial context.
        private readonly BoundActionField<T> context;

        // A task that completes once the `Dispose` logic has finished.
        private readonly TaskCompletionSource<object?> tcs = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDisposable{T}" /> class, with the specified <paramref name="context" /> which will
        /// be available in the dispose delegate.
        /// </summary>
        /// <param name="context">A piece of contextual state which should be made available to <see cref="Dispose(T)" />.</param>
        protected SingleDisposable(T context) 
            => this.context = new BoundActionField<T>(Dispose, context);

        /// <summary>
        /// Gets a value indicating whether <see cref="Dispose()" /> was at least Interlocked.Exchanged once.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if dispose was started; otherwise, <see langword="false" />.
        /// </value>
        public bool IsDisposeStarted => context.IsEmpty;

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is disposed; otherwise, <see langword="false" />.
        /// </value>
        public bool IsDisposed => tcs.Task.IsCompleted;

        /// <summary>
        /// Gets a value indicating whether this instance is disposing.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is disposing; otherwise, <see langword="false" />.
        /// </value>
        public bool IsDisposing => IsDisposeStarted && !IsDisposed;

        /// <summary>
        /// Perform the user's dispose logic with the <paramref name="context">provided context</paramref>.
        /// </summary>
        protected abstract void Dispose(T context);

        /// <inheritdoc />
        public void Dispose()
        {
            var contextOrNull = context.TryGetAndUnset();

            // This call does not run the logic and blocks the thread on tcs. A call to Dispose()
            // from inside Dispose(T) that reaches here would wait for itself.
            if (contextOrNull is null)
            {
                // Someone else already set the value before us.
                tcs.Task.GetAwaiter().GetResult();
                return;
            }

            // Exceptions from Dispose(T) reach only this caller.
            try
            {
                contextOrNull.Invoke();
            }
            finally
            {
                // In finally so that blocked callers are released even if Dispose(T) throws.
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
