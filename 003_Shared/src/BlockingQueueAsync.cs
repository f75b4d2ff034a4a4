/*
 * Wraps an unbounded channel as a restartable async queue. StartAsync creates a fresh channel and
 * cancellation source, Enqueue and Dequeue or AsEnumerable move items through it, and StopAsync
 * completes the writer and cancels the shared token. Every operation checks that token, so after a
 * stop, writes return false, Dequeue returns default and enumeration ends, even if unread items
 * remain.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Shared;

public sealed class BlockingQueueAsync<T>
{
    private Channel<T>? channel;

    private bool _stopped;
    public bool IsStopped => _stopped;

    /// <summary>
    /// Reports zero before the first start; after a stop, the old channel still counts its unread
    /// items.
    /// </summary>
    public int Count => channel?.Reader.Count ?? 0;

    public async Task StartAsync()
    {
        // A new instance's source starts uncancelled, so the first start also runs StopAsync,
        // which with no channel only cancels that source.
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            // the channel is being reused, so it's already running and should be stopped first
            await StopAsync();
        }

        channel = Channel.CreateUnbounded<T>();
        cancellationTokenSource = new CancellationTokenSource();
        _stopped = false;
    }

    public Task StopAsync()
    {
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            channel?.Writer.Complete();
            cancellationTokenSource.Cancel();
        }

        _stopped = true;
        return Task.CompletedTask;
    }

    public async ValueTask<bool> Enqueue(T item)
    {
        if (channel is null || cancellationTokenSource.IsCancellationRequested)
        {
            return false;
        }

        await channel.Writer.WriteAsync(item);
        return true;
    }

    public async ValueTask<T?> Dequeue()
    {
        if (channel is null || cancellationTokenSource.IsCancellationRequested) return default;

        // If the queue is stopped during this wait, the cancelled token makes the call throw
        // instead of returning default.
        var hasItem = await channel.Reader.WaitToReadAsync(cancellationTokenSource.Token);
        return hasItem
            ? await channel.Reader.ReadAsync(cancellationTokenSource.Token)
            : default;
    }

    public async IAsyncEnumerable<T> AsEnumerable()
    {
        while (channel != null && !cancellationTokenSource.IsCancellationRequested)
        {
            var hasItem = await channel.Reader.WaitToReadAsync(cancellationTokenSource.Token);
            if (!hasItem) break;

            var item = await channel.Reader.ReadAsync(cancellationTokenSource.Token);

            // An item that was read while a stop happened is dropped instead of yielded.
            if (cancellationTokenSource.IsCancellationRequested) break;

            yield return item;
        }
    }

    private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
}
