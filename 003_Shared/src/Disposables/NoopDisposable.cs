namespace Shared.Disposables
{

    /// <summary>
    /// A noop implementation of the <see cref="IDisposable" /> interface, responsible for denoting 
    /// an object that is disposable.
    /// </summary>
    public sealed class NoopDisposable 
        : IDisposable, IAsyncDisposable
    {
        /// <summary>
        /// Gets an instance of the <see cref="NoopDisposable" /> class.
        /// </summary>
        /// <value>The <see cref="NoopDisposable" /> instance.</value>
        public static NoopDisposable Instance { get; } = new NoopDisposable();

        /// <summary>
        /// Instance is the only instance. Disposing it does nothing, so all callers can share it.
        /// </summary>
        private NoopDisposable() { }

        /// <inheritdoc/>
        public void Dispose() { }

        /// <inheritdoc/>
        public ValueTask DisposeAsync() => default;
    }
}
