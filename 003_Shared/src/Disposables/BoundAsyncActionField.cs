using System.Runtime.CompilerServices;
 using System.Threading.Tasks;

namespace Shared.Disposables
{
 /// <summary>
    /// A field holding a bound Func&lt;T, ValueTask&gt; action, which can be atomically unset and
    /// invoked exactly once.
    /// </summary>
    public sealed class BoundAsyncActionField<T>
    {
        /// <summary>
        /// Null once the action has been taken. Contents are replaced as a whole and never mutated,
        /// so a compare-exchange on the reference detects any change.
        /// </summary>
        private BoundAction? field;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundAsyncActionField{T}" /> class, with <paramref name="action" /> as the initial
        /// action in the field.
        /// </summary>
        /// <param name="action">The action to place in the field.</param>
        /// <param name="context">The context to bind <paramref name="action" /> to.</param>
        public BoundAsyncActionField(
                Func<T, ValueTask> action,
                T context
            ) =>
            field = new BoundAction(action, context);

        /// <summary>
        /// Gets a value indicating whether the field is empty.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the field is empty; otherwise, <see langword="false" />.</value>
        public bool IsEmpty =>
            Interlocked.CompareExchange(ref field, null, null) is null;

        /// <summary>
        /// Attempts to get and unset the contents of this instance.
        /// </summary>
        /// <returns>
        /// The bound action if the field was not empty and its contents were
        /// unset; otherwise, <see langword="null" />.
        /// </returns>
        public IBoundAction? TryGetAndUnset()
        {
            // Attempt to atomically exchange.
            return Interlocked.Exchange(ref field, null);
        }

        /// <summary>
        /// A bound action that has been removed from its containing field and
        /// can be invoked exactly once.
        /// </summary>
        public interface IBoundAction
        {
            /// <summary>
            /// Invokes the action bound to this instance.
            /// </summary>
            ValueTask InvokeAsync();
        }

        /// <summary>
        /// Attempts to atomically update the context bound to the action currently stored in the field.
        /// </summary>
        /// <param name="contextUpdater">
        /// A function that can take the existing context and produce a context that
        /// is appropriate to be bound to the stored action.
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the field was not empty and its contents was
        /// updated; otherwise, <see langword="false" />.
        /// </returns>
        public bool TryUpdateContext(Func<T, T> contextUpdater)
        {
            if (contextUpdater is null)
            {
                throw new ArgumentNullException(nameof(contextUpdater));
            }

            // Optimistic retry loop. contextUpdater may run several times under contention, and
            // the results of failed attempts are discarded.
            while (true)
            {
                // Observe the current field contents
                var fieldContentsToUpdate = Interlocked.CompareExchange(ref field, null, null);

                if (fieldContentsToUpdate is null)
                {
                    // The field is empty. We can't update its state, since there's no state in the first
                    // place.
                    return false;
                }

                // A new instance rather than a mutation, so a concurrent TryGetAndUnset never sees
                // a half-updated context.
                var updatedFieldContents = new BoundAction(fieldContentsToUpdate, contextUpdater);
                // Publishes only if the field still holds the snapshot. If the action was taken
                // meanwhile, the next pass reads null and returns false.
                var fieldContentsMutatedFrom = Interlocked.CompareExchange(ref field, updatedFieldContents, fieldContentsToUpdate);

                if (ReferenceEquals(fieldContentsToUpdate, fieldContentsMutatedFrom))
                {
                    // We succeeded in our interlocked update of the field.
                    return true;
                }

                // Someone else beat us to the punch --- the field contents we inspected has mutated since we
                // looked, so we need to retry.
            }
        }

        // Represents a bound action that is stored in a BoundAsyncActionField, and has been removed from the
        // field.
        private sealed class BoundAction : IBoundAction
        {
            private readonly Func<T, ValueTask>? action;
            private readonly T context;

            // Initializes a new instance of the `BoundAction` class, with `action` as the action to execute,
            // and `context` as the context we should execute `action` with.
            public BoundAction(Func<T, ValueTask> action, T context)
            {
                this.action = action;
                this.context = context;
            }

            // Initializes a new instance of the `BoundAction` class, with the `action` from
            // `originalBoundAction`, and a new context resulting from applying `contextUpdater` to the
            // context in `originalBoundAction`. The original instance is not modified.
            public BoundAction(BoundAction originalBoundAction, Func<T, T> contextUpdater)
            {
                // Keeps the same delegate; an update can change only the context.
                action = originalBoundAction.action;
                // If contextUpdater throws, no instance is published and the field keeps its old
                // contents.
                context = contextUpdater(originalBoundAction.context);
            }

            /// <summary>
            /// A null action yields an already completed ValueTask.
            /// </summary>
            public ValueTask InvokeAsync() =>
                action?.Invoke(context) ?? default;
        }
    }
}
