/*
 * Delivers sync paths through a token source and a poster, and records each failed delivery in the
 * pending store so Flush can retry it for the current user. A delivery fetches a token, hands it
 * to ApplyToken, posts, and on an Unauthorized reply forces a new token and posts once more. All
 * work runs under one lock. Because that lock is re-entrant for its thread, _inside marks that a
 * delivery is already running, and a nested Flush is deferred to the outer call.
 */
using System;

namespace SollaTro.Sync;

public sealed class SyncInputJobCoordinator
{
    private readonly ISyncJobTokenSource _tokens;
    private readonly ISyncInputJobPoster _poster;
    private readonly PendingSyncJobStore _pending;
    private bool _inside;
    private bool _flushAfter;
    private readonly object _gate = new();

    public SyncInputJobCoordinator(ISyncJobTokenSource tokens, ISyncInputJobPoster poster, PendingSyncJobStore pending)
    {
        _tokens = tokens;
        _poster = poster;
        _pending = pending;
    }

    public Action<string>? ApplyToken { get; set; }

    public void Submit(string path)
    {
        if (!CanQueue(path)) return;
        lock (_gate)
        {
            // Remembers whether this is the outermost call; only that call clears _inside and runs
            // a deferred flush.
            var wasInside = _inside;
            _inside = true;
            try
            {
                Remember(path, TryDeliver(path));
                if (!wasInside) FlushFollowUp();
            }
            finally
            {
                if (!wasInside) _inside = false;
            }
        }
    }

    public void Flush()
    {
        lock (_gate)
        {
            if (_inside)
            {
                // Reached only from the same thread while a delivery is running, for example
                // through ApplyToken; the outer Submit or Flush runs it when done.
                _flushAfter = true;
                return;
            }
            _inside = true;
            try
            {
                DeliverPending();
                FlushFollowUp();
            }
            finally
            {
                _inside = false;
            }
        }
    }

    private void FlushFollowUp()
    {
        if (!_flushAfter) return;
        // The flag is cleared both before and after the pass, so a Flush asked for during this
        // pass is dropped rather than starting another.
        _flushAfter = false;
        DeliverPending();
        _flushAfter = false;
    }

    private void DeliverPending()
    {
        var userId = UserId();
        // Without a user id there are no rows to look up, so pending jobs wait.
        if (string.IsNullOrEmpty(userId)) return;
        // PathsFor returns a copy, so the Add and Remove calls made while looping do not disturb
        // it; a path that fails again is rewritten to the end of the file.
        foreach (var path in _pending.PathsFor(userId))
            Remember(path, TryDeliver(path));
    }

    private void Remember(string path, bool accepted)
    {
        var userId = UserId();
        if (accepted)
        {
            _pending.Remove(path, userId);
            return;
        }
        _pending.Add(path, userId);
    }

    private bool TryDeliver(string path)
    {
        // Any exception from the token source, the callback or the poster counts as a failed
        // delivery, so the path is stored for a later retry.
        try
        {
            var token = _tokens.Ensure(false);
            if (string.IsNullOrWhiteSpace(token)) return false;
            Apply(token);
            var result = _poster.Post(token, path);
            if (result == SyncHistoryPostResult.Accepted) return true;
            if (result != SyncHistoryPostResult.Unauthorized) return false;
            token = _tokens.Ensure(true);
            if (string.IsNullOrWhiteSpace(token)) return false;
            Apply(token);
            return _poster.Post(token, path) == SyncHistoryPostResult.Accepted;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void Apply(string token) => ApplyToken?.Invoke(token);
    private string UserId() => _tokens.UserId ?? string.Empty;

    /// <summary>
    /// Blank paths and a bare root in either separator style are never sent or stored.
    /// </summary>
    private static bool CanQueue(string path)
        => !string.IsNullOrWhiteSpace(path) && path != "/" && path != "\\";
}
