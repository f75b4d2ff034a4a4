namespace Shared.Disposables
{
    /// <summary>
    /// A field holding a bound Action&lt;T&gt;, which can be atomically unset and invoked exactly
    /// once. The synchronous twin of <see cref="BoundAsyncActionField{T}" />.
    /// </summary>
    public sealed class BoundActionField<T>
    {
        /// <summary>
        /// Null once the action has been taken. Contents are replaced as a whole and never mutated,
        /// so a compare-exchange on the reference detects any change.
        /// </summary>
        private BoundAction? contents;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundActionField{T}" /> class, with <paramref name="action" />
        /// bound to <paramref name="context" /> as the initial contents.
        /// </summary>
        public BoundActionField(Action<T> action, T context) =>
            contents = new BoundAction(action, context);

        /// <summary>
        /// Gets a value indicating whether the field is empty.
        /// </summary>
        public bool IsEmpty =>
            Interlocked.CompareExchange(ref contents, null, null) is null;

        /// <summary>
        /// Attempts to get and unset the contents of this instance.
        /// </summary>
        /// <returns>
        /// The bound action if the field was not empty and its contents were unset; otherwise,
        /// <see langword="null" />.
        /// </returns>
        public IBoundAction? TryGetAndUnset() =>
            Interlocked.Exchange(ref contents, null);

        /// <summary>
        /// A bound action that has been removed from its containing field and can be invoked
        /// exactly once.
        /// </summary>
        public interface IBoundAction
        {
            /// <summary>
            /// Invokes the action bound to this instance.
            /// </summary>
            void Invoke();
        }

        /// <summary>
        /// Attempts to atomically update the context bound to the action currently stored in the
        /// field. contextUpdater may run several times under contention.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the field was not empty and its contents was updated;
        /// otherwise, <see langword="false" />.
        /// </returns>
        public bool TryUpdateContext(Func<T, T> contextUpdater)
        {
            ArgumentNullException.ThrowIfNull(contextUpdater);

            // An empty field stays empty: the action was taken, so there is no context to update.
            return InterlockedState.Apply(ref contents,
                current => current is null ? null : new BoundAction(current.Action, contextUpdater(current.Context))) is not null;
        }

        private sealed record BoundAction(Action<T> Action, T Context) : IBoundAction
        {
            public void Invoke() => Action(Context);
        }
    }
}
