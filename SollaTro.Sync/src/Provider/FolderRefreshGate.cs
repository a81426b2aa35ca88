using System.Collections.Concurrent;

namespace SollaTro.Sync.Provider;

/// <summary>
/// Per-key single-flight gate. Only ONE task runs the action for a key; concurrent
/// requesters for the same key receive that same in-flight task.
/// </summary>
internal sealed class FolderRefreshGate
{
    private readonly ConcurrentDictionary<string, Task> _inflight = new();

    /// <summary>
    /// Runs <paramref name="action"/> for <paramref name="key"/>, or awaits the result of an
    /// already in-flight action for the same key. The key is removed after the action
    /// completes (compare-and-remove), so a later request performs a fresh run.
    /// </summary>
    public Task Run(string key, Func<Task> action)
    {
        while (true)
        {
            // Loops because another thread may add or remove the entry between the lookup and
            // TryAdd.
            if (_inflight.TryGetValue(key, out var existing))
            {
                if (!existing.IsCompleted) return existing;
                // Compare-and-remove deletes only this exact completed task, never a fresh one
                // another caller just stored.
                _inflight.TryRemove(new KeyValuePair<string, Task>(key, existing));
            }

            // The runner owns this Task. Waiters observe its completion; they must not complete
            // or fault it because a caller cancellation would cancel the shared refresh.
            var created = new TaskCompletionSource(
                TaskCreationOptions.RunContinuationsAsynchronously);
            // Only the caller whose add succeeds starts the action; a losing caller loops and
            // joins the winner's task.
            if (_inflight.TryAdd(key, created.Task))
            {
                // Runs unawaited so the shared task finishes on its own, whoever is waiting on it.
                _ = ObserveAsync(key, created, action);
                return created.Task;
            }
        }
    }

    private async Task ObserveAsync(
        string key,
        TaskCompletionSource created,
        Func<Task> action)
    {
        try
        {
            await action().ConfigureAwait(false);
            created.TrySetResult();
        }
        catch (Exception e)
        {
            created.TrySetException(e);
        }
        finally
        {
            // Removes the entry only if it still holds this run's task, so a newer run for the key
            // stays registered.
            _inflight.TryRemove(new KeyValuePair<string, Task>(key, created.Task));
        }
    }
}
