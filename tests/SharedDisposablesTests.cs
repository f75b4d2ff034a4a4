/*
 * Tests the once-only disposal base classes and a collection that disposes many items. Each small
 * subclass appends its context string to a shared log. The tests dispose objects repeatedly,
 * concurrently or after a failure, then check the log: its entries and their order show that each
 * disposal body ran once and in the expected sequence.
 */
using Shared.Disposables;

namespace Tests;

public class SharedDisposablesTests
{
    private sealed class Counting(List<string> log) : SingleDisposable<string>("sync")
    {
        /// <summary>
        /// TryUpdateContext changes the stored context only while the object is live, so this
        /// successful call makes the later disposal log "sync+".
        /// </summary>
        public bool Rename() => TryUpdateContext(s => s + "+");
        protected override void Dispose(string context) => log.Add(context);
    }

    private sealed class NonblockingCounting(List<string> log) : SingleNonblockingDisposable<string>("nonblocking")
    {
        protected override void Dispose(string context) => log.Add(context);
    }

    private sealed class AsyncCounting(List<string> log) : SingleAsyncDisposable<string>("async")
    {
        protected override async ValueTask DisposeAsync(string context)
        {
            await Task.Yield();
            log.Add(context);
        }
    }

    private sealed class NonblockingAsyncCounting(List<string> log) : SingleNonblockingAsyncDisposable<string>("nonblocking async")
    {
        protected override ValueTask DisposeAsync(string context)
        {
            log.Add(context);
            return ValueTask.CompletedTask;
        }
    }

    [Fact]
    public async Task EachSingleDisposableRunsItsLogicOnce()
    {
        var log = new List<string>();
        var sync = new Counting(log);
        var nonblocking = new NonblockingCounting(log);
        var async = new AsyncCounting(log);
        var nonblockingAsync = new NonblockingAsyncCounting(log);

        Assert.True(sync.Rename());
        sync.Dispose();
        sync.Dispose();
        Assert.False(sync.Rename());
        Assert.True(sync.IsDisposed);
        Assert.False(nonblocking.IsDisposed);
        nonblocking.Dispose();
        nonblocking.Dispose();
        Assert.True(nonblocking.IsDisposed);
        // Two overlapping DisposeAsync calls are awaited together, yet the log holds a single
        // "async", so the second call does not run the body again.
        await Task.WhenAll(async.DisposeAsync().AsTask(), async.DisposeAsync().AsTask());
        Assert.True(async.IsDisposed);
        await nonblockingAsync.DisposeAsync();
        await nonblockingAsync.DisposeAsync();

        Assert.Equal(new[] { "sync+", "nonblocking", "async", "nonblocking async" }, log);
    }

    [Fact]
    public void SingleDisposableReleasesWaitersWhenItsLogicThrows()
    {
        var failing = new ThrowingDisposable();

        // The first call lets the subclass's exception out; the second call neither throws nor
        // hangs, and the object still reports itself disposed.
        Assert.Throws<InvalidOperationException>(() => failing.Dispose());
        failing.Dispose();
        Assert.True(failing.IsDisposed);
    }

    private sealed class ThrowingDisposable() : SingleDisposable<int>(0)
    {
        protected override void Dispose(int context) => throw new InvalidOperationException();
    }

    [Theory]
    [InlineData(AsyncDisposeFlags.ExecuteSerially)]
    [InlineData(AsyncDisposeFlags.ExecuteConcurrently)]
    public async Task CollectionDisposesInReverseAndLatecomersAtOnce(AsyncDisposeFlags flags)
    {
        var log = new List<string>();
        var collection = new CollectionAsyncDisposable([new Counting(log).ToAsyncDisposable(), NoopDisposable.Instance], flags);
        Assert.True(collection.TryAdd(new AsyncCounting(log)));
        // A null entry is accepted, and, like the no-op instance, it adds nothing to the log.
        Assert.True(collection.TryAdd(null!));
        await collection.AddAsync(new NonblockingCounting(log).ToAsyncDisposable());

        await collection.DisposeAsync();
        Assert.Empty(collection.Abandon());
        // After disposal TryAdd refuses new items, while AddAsync disposes its item at once, which
        // is why "nonblocking async" ends the log.
        Assert.False(collection.TryAdd(new NonblockingAsyncCounting(log)));
        await collection.AddAsync(new NonblockingAsyncCounting(log));

        var abandoning = CollectionAsyncDisposable.Create(new AsyncCounting(log));
        // Abandon returns the one item and detaches it, so the following DisposeAsync logs nothing
        // and the expected list has only one "async".
        Assert.Single(abandoning.Abandon());
        await abandoning.DisposeAsync();

        string[] reversed = ["nonblocking", "async", "sync", "nonblocking async"];
        // Items are disposed newest first; with concurrent execution only the set of entries can
        // be compared, not their order.
        if (flags == AsyncDisposeFlags.ExecuteSerially)
            Assert.Equal(reversed, log);
        else
            Assert.Equal(reversed.Order(), log.Order());
    }
}
