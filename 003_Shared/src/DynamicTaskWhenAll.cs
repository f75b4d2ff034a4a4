/*
 * Collects the results of tasks that are added one at a time and completes a single task once
 * every added task has finished. Each Add reserves a result slot and raises a pending count in an
 * immutable State. Each finished task fills its slot or queues its exception and lowers the count,
 * and the one that brings the count to zero marks the state done and publishes the outcome. All
 * state changes go through InterlockedState.Apply, using functions that only derive a new record
 * from the prior one.
 */
using System.Collections.Immutable;

namespace Shared;

public sealed class DynamicTaskWhenAll<TResult>
{
    private readonly TaskCompletionSource<IReadOnlyList<TResult?>> _taskCompletionSource = new TaskCompletionSource<IReadOnlyList<TResult?>>();
    private State _state = new State(ImmutableQueue<Exception>.Empty, ImmutableList<TResult?>.Empty, false, 0);

    public void Add(Task<TResult> task)
    {
        if (task is null) throw new ArgumentNullException(nameof(task));
        // After completion the state comes back unchanged, and the check below turns that into an
        // exception, so no task can join a finished batch.
        var localState = InterlockedState.Apply(ref _state, x =>
        {
            if (x is { Done: true })
            {
                return x;
            }

            return x with
            {
                Count = x.Count + 1,
                Results = x.Results.Add(default),
            };
        });

        if (localState.Done)
        {
            throw new InvalidOperationException("DynamicTaskWhenAll has already completed.");
        }

        // The slot just appended belongs to this task. For example, the third Add sees three
        // results and gets index 2, so results keep the order of the Add calls whatever order the
        // tasks finish in.
        var index = localState.Results.Count - 1;

        AddIndex(task, index);

        async void AddIndex(Task<TResult> task, int index)
        {
            try
            {
#pragma warning disable CA2007 // intentional. perform no synchronization.
                var result = await task.ConfigureAwait(false);
#pragma warning restore CA2007
                var localState = InterlockedState.Apply(ref _state, x =>
                {
                    // Count 1 means this is the last pending task. For example: Add A, Add B, A
                    // finishes (Count goes from 2 to 1), then B's finish takes this branch. The
                    // count can also reach zero between Adds, which ends the batch early.
                    if (x is { Done: false, Count: 1 })
                    {
                        return x with
                        {
                            Done = true,
                            Count = 0,
                            Results = x.Results.SetItem(index, result),
                        };
                    }

                    if (x is { Done: true })
                    {
                        return x;
                    }

                    return x with
                    {
                        Count = x.Count - 1,
                        Results = x.Results.SetItem(index, result),
                    };
                });

                CompleteIfDone(localState);
                return;
            }
            catch (Exception ex)
            {
                var localState = InterlockedState.Apply(ref _state, x =>
                {
                    if (x is { Done: false, Count: 1 })
                    {
                        return x with
                        {
                            Done = true,
                            Count = 0,
                            Exceptions = x.Exceptions.Enqueue(ex),
                        };
                    }

                    if (x is { Done: true })
                    {
                        return x;
                    }

                    return x with
                    {
                        Count = x.Count - 1,
                        Exceptions = x.Exceptions.Enqueue(ex),
                    };
                });

                CompleteIfDone(localState);
                return;
            }
        }

        void CompleteIfDone(State localState)
        {
            if (!localState.Done) return;

            // If any task failed, the returned task faults with all the queued exceptions, and the
            // partly filled results are not published.
            if (localState.Exceptions.IsEmpty)
            {
                _taskCompletionSource.TrySetResult(localState.Results);
            }
            else
            {
                _taskCompletionSource.TrySetException(localState.Exceptions);
            }
        }
    }

    /// <summary>
    /// If no task is ever added, the count never gets a final decrement, so this task stays
    /// incomplete.
    /// </summary>
    public Task<IReadOnlyList<TResult?>> Task => _taskCompletionSource.Task;

    private record State(ImmutableQueue<Exception> Exceptions, ImmutableList<TResult?> Results, bool Done, uint Count)
    {
    }
}
