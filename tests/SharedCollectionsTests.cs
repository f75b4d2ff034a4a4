/*
 * Exercises the Shared library's queue, dictionary, task, LINQ, paging, predicate and vector
 * helpers, with each test pinning the values that one sequence of calls must give. Asynchronous
 * cases await real results. Ordering cases check exact sequences, including enumeration order,
 * error types and normalised parameters.
 */
using System.Runtime.Intrinsics;
using Shared;

namespace Tests;

public class SharedCollectionsTests
{
    [Fact]
    public async Task BlockingQueueEnqueuesDequeuesStopsAndRestarts()
    {
        var queue = new BlockingQueueAsync<int>();
        // Before StartAsync the queue refuses items and returns false.
        Assert.False(await queue.Enqueue(1));

        await queue.StartAsync();
        Assert.True(await queue.Enqueue(1));
        Assert.True(await queue.Enqueue(2));
        Assert.Equal(2, queue.Count);
        // Items leave in FIFO order: 1 comes out first, AsEnumerable then yields the remaining 2,
        // and break ends the loop early.
        Assert.Equal(1, await queue.Dequeue());
        await foreach (var item in queue.AsEnumerable())
        {
            Assert.Equal(2, item);
            break;
        }

        await queue.StopAsync();
        Assert.True(queue.IsStopped);
        // Once stopped, Enqueue refuses, and Dequeue returns default(int), 0, instead of waiting.
        Assert.False(await queue.Enqueue(3));
        Assert.Equal(0, await queue.Dequeue());

        // A stopped queue can start again and carries items as before.
        await queue.StartAsync();
        Assert.False(queue.IsStopped);
        Assert.True(await queue.Enqueue(4));
        Assert.Equal(4, await queue.Dequeue());
    }

    [Fact]
    public async Task BlockingQueueStopEndsAWaitingDequeue()
    {
        var queue = new BlockingQueueAsync<string>();
        await queue.StartAsync();
        // AsTask turns the ValueTask into a Task that can be held and awaited after StopAsync,
        // which ends the wait with null.
        var waiting = queue.Dequeue().AsTask();

        await queue.StopAsync();

        Assert.Null(await waiting);
    }

    [Fact]
    public void DictionaryExtendersAddMergeAndJoin()
    {
        // With adds only missing keys: y is added, while x keeps 1 and ignores 9.
        var a = new Dictionary<string, int> { ["x"] = 1 }.With("y", 2).With("x", 9);
        var b = new Dictionary<string, int> { ["y"] = 20, ["z"] = 30 };

        Assert.Equal(1, a["x"]);
        Assert.Null(new Dictionary<string, int>().OrNull());
        Assert.Same(a, a.OrNull());

        // By default MergeToNew builds a new dictionary and skips keys the target already has, so
        // y stays 2 and a keeps its two entries; Replace takes 20 from b.
        var skipped = a.MergeToNew(b);
        Assert.Equal(2, skipped["y"]);
        Assert.Equal(2, a.Count);
        Assert.Equal(20, a.MergeToNew(b, DictionaryExtenders.MergeMode.Replace)["y"]);

        // The copy keeps the target's comparer: "KEY" is the existing "Key", not a new entry.
        var ignoringCase = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { ["Key"] = 1 };
        Assert.Equal(1, Assert.Single(ignoringCase.MergeToNew(new Dictionary<string, int> { ["KEY"] = 2 })).Value);

        // Unlike MergeToNew, MergeFrom changes a in place.
        a.MergeFrom(b);
        Assert.Equal(new[] { "x", "y", "z" }, a.Keys.Order());

        // Join keeps only the keys both sides share, so z combines as the key, a's 30 and zz.
        var joined = a.Join(new Dictionary<string, string> { ["z"] = "zz", ["q"] = "qq" }, (k, v1, v2) => $"{k}{v1}{v2}");
        Assert.Equal("z30zz", Assert.Single(joined).Value);
    }

    [Fact]
    public async Task DynamicWhenAllGivesResultsInOrderAndRefusesLateAdds()
    {
        var whenAll = new DynamicTaskWhenAll<int>();
        var slow = new TaskCompletionSource<int>();
        // Results follow the order of Add, not of completion: slow finishes last yet comes first.
        whenAll.Add(slow.Task);
        whenAll.Add(Task.FromResult(2));
        Assert.False(whenAll.Task.IsCompleted);

        slow.SetResult(1);

        Assert.Equal(new[] { 1, 2 }, await whenAll.Task);
        // Once the combined task has completed, Add throws.
        Assert.Throws<InvalidOperationException>(() => whenAll.Add(Task.FromResult(3)));
    }

    [Fact]
    public async Task DynamicWhenAllReportsOnlyTheRealFailure()
    {
        var whenAll = new DynamicTaskWhenAll<int>();
        var first = new TaskCompletionSource<int>();
        var failing = new TaskCompletionSource<int>();
        var last = new TaskCompletionSource<int>();
        whenAll.Add(first.Task);
        whenAll.Add(failing.Task);
        whenAll.Add(last.Task);

        // Off the test's synchronization context the continuations run inline, in this order.
        await Task.Run(() =>
        {
            failing.SetException(new TimeoutException("real"));
            first.SetResult(1);
            last.SetResult(3);
        });

        // Awaiting rethrows one exception; Task.Exception shows that the full list holds only the
        // TimeoutException, with nothing added for the tasks that completed after it.
        await Assert.ThrowsAnyAsync<Exception>(() => whenAll.Task);
        var inner = Assert.Single(whenAll.Task.Exception!.InnerExceptions);
        Assert.IsType<TimeoutException>(inner);
    }

    [Fact]
    public void LinqExtendersFilterSortAndChunk()
    {
        var q = new[] { 3, 1, 2, 5, 4 }.AsQueryable();

        // AppendIf(true, p) applies the filter and AppendIf(false, p) leaves all five; with two
        // transforms, false picks the second.
        Assert.Equal(new[] { 3, 5, 4 }, q.AppendIf(true, x => x > 2));
        Assert.Equal(5, q.AppendIf(false, x => x > 2).Count());
        Assert.Equal(new[] { 1 }, q.AppendIf(false, x => x.Where(v => v > 2), x => x.Where(v => v < 2)));
        Assert.Equal(new[] { 5, 4, 3, 2, 1 }, q.SortBy(x => x, asc: false));
        // The sort has two keys, first character then second, so a1 precedes a2 and both precede
        // b1.
        Assert.Equal(new[] { "a1", "a2", "b1" }, new[] { "b1", "a2", "a1" }.AsQueryable().SortBy(s => s[0], s => s[1], asc: true));

        using var e = Enumerable.Range(1, 5).GetEnumerator();
        // TakeNext continues the same enumerator: first 2 items, then the 3 left even when asked
        // for 10.
        Assert.Equal(new[] { 1, 2 }, e.TakeNext(2));
        Assert.Equal(new[] { 3, 4, 5 }, e.TakeNext(10));
        // The negative count throws only when ToList enumerates.
        Assert.Throws<ArgumentException>(() => e.TakeNext(-1).ToList());

        // Chunks close once their sum reaches 5.
        var chunks = new[] { 2, 2, 2, 4, 1 }.ConditionalChunk<int, int[]>(
            (agg, x) => [(agg?[0] ?? 0) + x], agg => agg is null || agg[0] < 5).ToList();
        // The running sums are 2, 4 and 6, so the first chunk stops after three 2s; the next
        // starts at 4 and ends with 1 at the end of the input.
        Assert.Equal(new[] { new[] { 2, 2, 2 }, new[] { 4, 1 } }, chunks);
    }

    [Fact]
    public void PagingNormalisesAndSlices()
    {
        var q = Enumerable.Range(0, 100).AsQueryable();

        Assert.Equal(new[] { 20, 21, 22 }, q.AsOffset(new OffsetParams(20, 3)));
        // The range end is offset plus count, 20 + 10 = 30.
        Assert.Equal("From 20 take 10 (to 30)", new OffsetParams(20, 10).ToString());
        Assert.Equal("From 0 take 5 (to 5), sort by Monday desc", new OffsetSortParams<DayOfWeek>(0, 5, DayOfWeek.Monday, false).ToString());
        Assert.Throws<ArgumentException>(() => new OffsetParams(-1, 1));
        Assert.Throws<ArgumentException>(() => new OffsetParams(0, -1));

        var page = new PageParams(-3, 5);
        // A negative page becomes 0 and size 5 becomes 10; a size of 5000 is capped at 1000.
        Assert.Equal("Page=0, Size=10", page.ToString());
        Assert.Equal(1000, new PageParams(0, 5000).Size);
        // Page 2 of size 10 skips 2 × 10 = 20 items, giving 20 to 29.
        Assert.Equal(Enumerable.Range(20, 10), q.AsPageable(new PageParams(2, 10)));
    }

    [Fact]
    public void PredicatesCombineIntoOneFilter()
    {
        var q = Enumerable.Range(1, 10).AsQueryable();

        Assert.Equal(10, q.Where(PredicateBuilder.True<int>()).Count());
        Assert.Empty(q.Where(PredicateBuilder.False<int>()));
        // True().And(x < 2) narrows the matches to 1, and Or(x > 9) adds 10.
        Assert.Equal(new[] { 1, 10 }, q.Where(PredicateBuilder.True<int>().And(x => x < 2).Or(x => x > 9)));
        Assert.Equal(new[] { 2, 3 }, q.Or(x => x == 2, x => x == 3));
        // Or with no predicates matches nothing.
        Assert.Empty(q.Or());
    }

    [Fact]
    public void VectorSortOrdersEachTypeBothWays()
    {
        // Sort is ascending by default and descending with false, for signed, unsigned and
        // floating lanes across 64-, 128- and 256-bit vectors.
        Assert.Equal(Vector64.Create((ushort)1, 2, 3, 4), Vector64.Create((ushort)3, 1, 4, 2).Sort());
        Assert.Equal(Vector64.Create((short)4, 3, 2, -1), Vector64.Create((short)3, -1, 4, 2).Sort(false));
        Assert.Equal(Vector128.Create(-1, 2, 3, 4), Vector128.Create(4, 3, 2, -1).Sort());
        Assert.Equal(Vector128.Create(4u, 3, 2, 1), Vector128.Create(1u, 2, 3, 4).Sort(false));
        Assert.Equal(Vector128.Create(0.5f, 1, 2, 3), Vector128.Create(2f, 3, 0.5f, 1).Sort());
        Assert.Equal(Vector256.Create(3.0, 2, 1, -1), Vector256.Create(-1.0, 1, 3, 2).Sort(false));
        Assert.Equal(Vector256.Create(-5L, 0, 1, 9), Vector256.Create(9L, 1, -5, 0).Sort());
        Assert.Equal(Vector256.Create(9UL, 7, 1, 0), Vector256.Create(1UL, 9, 0, 7).Sort(false));
    }
}
