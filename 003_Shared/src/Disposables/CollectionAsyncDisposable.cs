using Shared.Disposables;
using System.Collections.Immutable;

namespace Shared.Disposables
{
    /// <summary>
    /// Specifies operations and controlflow
    /// </summary>
    public enum AsyncDisposeFlags
    {
        /// <summary>
        /// Specifies that disposables should be disposed serially
        /// </summary>
        ExecuteSerially = 0x0,

        /// <summary>
        /// Specifies that disposables should be disposed concurrently
        /// </summary>
        ExecuteConcurrently = 0x1,
    }

    /// <summary>
    /// A single disposable routing object which aggregates a collection of IAsyncDisposable
    /// instances and can dispose them in a thread-safe fashion.
    /// </summary>
    public sealed class CollectionAsyncDisposable : SingleAsyncDisposable<ImmutableQueue<IAsyncDisposable>>
    {
        /// <summary>
        /// Read when disposing and in AddAsync; fixed at construction.
        /// </summary>
        private readonly AsyncDisposeFlags flags;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionAsyncDisposable" /> class, with <paramref name="disposables" /> as the
        /// initial members of the action field.
        /// </summary>
        /// <param name="disposables">The disposables to initialize the object with.</param>
        public CollectionAsyncDisposable(params IAsyncDisposable[] disposables) 
            : this(disposables, AsyncDisposeFlags.ExecuteSerially) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionAsyncDisposable" /> class, with <paramref name="disposables" /> as the
        /// initial members of the action field.
        /// </summary>
        /// <param name="disposables">The disposables to initialize the object with.</param>
        public CollectionAsyncDisposable(IEnumerable<IAsyncDisposable> disposables) 
            : this(disposables, AsyncDisposeFlags.ExecuteSerially) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionAsyncDisposable" /> class, with <paramref name="disposables" /> as the
        /// initial members of the action field.
        /// </summary>
        /// <param name="disposables">The disposables to initialize the object with.</param>
        /// <param name="flags">The flags that control how the disposables are disposed.</param>
        public CollectionAsyncDisposable(IEnumerable<IAsyncDisposable> disposables, AsyncDisposeFlags flags) 
            : base(ImmutableQueue.CreateRange(disposables.Where(p => p != null)))
            => this.flags = flags;

        /// <inheritdoc/>
        protected override async ValueTask DisposeAsync(ImmutableQueue<IAsyncDisposable> context)
        {
            // Any value without the ExecuteConcurrently bit disposes serially. Both modes use
            // reverse insertion order, so the last item added is disposed first.
            if ((flags & AsyncDisposeFlags.ExecuteConcurrently) != AsyncDisposeFlags.ExecuteConcurrently)
            {
                // Each item finishes before the next starts. An exception from one item propagates
                // and ends the loop.
                foreach (var disposable in context.Reverse())
                    await disposable.DisposeAsync()
                        .ConfigureAwait(false);
            }
            else
            {
                // ToList forces every DisposeAsync call to start before any is awaited, since
                // Select is lazy. AsTask lets WhenAll take them, and each ValueTask is consumed
                // only once.
                var disposeTasks = context.Reverse()
                    .Select(disposable => disposable.DisposeAsync().AsTask())
                    .ToList();

                // Waits for every item even if some fail; the await then rethrows the first
                // exception.
                await Task.WhenAll(disposeTasks)
                    .ConfigureAwait(false);

            }
        }

        /// <summary>
        /// Attempts to add a disposable.
        /// </summary>
        /// <param name="disposable">An <see cref="IAsyncDisposable" /> implementation instance to be added to this
        /// object, if possible.</param>
        /// <returns><c>true</c> if <paramref name="disposable" /> was successfully added to this object, otherwise
        /// <c>false</c>.</returns>
        public bool TryAdd(IAsyncDisposable disposable)
        {
            // A null disposable counts as added. False means disposal has started and nothing was
            // added.
            return disposable == null ||
                TryUpdateContext(x => x.Enqueue(disposable));
        }

        /// <summary>
        /// Asynchronously adds a disposable; if the object has already been disposed, the new
        /// disposable is disposed.
        /// </summary>
        /// <param name="disposable">The disposable to add to the collection.</param>
        /// <returns>A task that can be awaited to asynchronously,
        /// non-blockingly add <paramref name="disposable" />, and, if the underlying
        /// object has already been disposed, dispose of it.</returns>
        public async ValueTask AddAsync(IAsyncDisposable disposable)
        {
            if (disposable is null)
                return;

            // Enqueue returns a new queue, so a retry starts from the current contents and the
            // item is added once.
            var addSucceeded = TryUpdateContext(
                x => x.Enqueue(disposable));

            if (addSucceeded)
                return;

            // The add failed because disposal started. Serial mode waits for that disposal to
            // finish before disposing the latecomer; concurrent mode disposes the latecomer at
            // once.
            if ((flags & AsyncDisposeFlags.ExecuteConcurrently) != AsyncDisposeFlags.ExecuteConcurrently)
                await DisposeAsync()
                    .ConfigureAwait(false);

            await disposable.DisposeAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all disposables while resetting context to an empty value.
        /// </summary>
        /// <returns>The abandoned disposables.</returns>
        public IEnumerable<IAsyncDisposable> Abandon()
        {
            ImmutableQueue<IAsyncDisposable> result = ImmutableQueue<IAsyncDisposable>.Empty;
            // The queue is swapped for an empty one, so later disposal skips these items and their
            // ownership passes to the caller.
            var ok = TryUpdateContext((x) => { result = x; return ImmutableQueue<IAsyncDisposable>.Empty; });

            // The updater may have run on an attempt that then lost to disposal. Resetting drops
            // that stale capture.
            if (!ok)
                result = ImmutableQueue<IAsyncDisposable>.Empty;

            return result;
        }

        /// <summary>
        /// Returns a new instance of the <see cref="CollectionAsyncDisposable" /> class, with <paramref name="disposables" />
        /// as the initial members of the action field.
        /// </summary>
        /// <param name="disposables">The disposables to initialize the object with.</param>
        public static CollectionAsyncDisposable Create(params IAsyncDisposable[] disposables)
            => new(disposables);

        /// <summary>
        /// Returns a new instance of the <see cref="CollectionAsyncDisposable" /> class, with <paramref name="disposables" />
        /// as the initial members of the action field.
        /// </summary>
        /// <param name="disposables">The disposables to initialize the object with.</param>
        public static CollectionAsyncDisposable Create(IEnumerable<IAsyncDisposable> disposables)
            => new(disposables);
    }
}
