namespace SollaTro.Sync.Provider;

/// <summary>
/// Tracks a sequence of in-flight byte chunks and exposes the highest contiguous offset that
/// has been fully acknowledged. Out-of-order completions are buffered until the chunks before
/// them are also acknowledged, so the resume cursor advances monotonically over contiguous
/// data, which is what makes resumable uploads correct with a window larger than one.
/// </summary>
internal sealed class ContiguousAckWindow
{
    /// <summary>
    /// Keyed by chunk start offset; values are chunk lengths. A second Track at the same offset
    /// throws from Add.
    /// </summary>
    private readonly SortedDictionary<long, int> _pending = new();
    /// <summary>
    /// Acknowledged chunks that cannot advance Committed yet because an earlier chunk is still
    /// pending.
    /// </summary>
    private readonly SortedDictionary<long, int> _acked = new();

    /// <param name="origin">
    /// The already-committed offset the window resumes from. For a fresh upload this is 0;
    /// for a resume it is the byte count the server reported as already present, so the
    /// returned <see cref="Committed"/> never regresses below bytes the server durably holds.
    /// </param>
    public ContiguousAckWindow(long origin)
    {
        if (origin < 0) throw new ArgumentOutOfRangeException(nameof(origin));
        Origin = origin;
        Committed = origin;
    }

    public long Origin { get; }

    /// <summary>Highest contiguous confirmed byte offset (the resume cursor).</summary>
    public long Committed { get; private set; }

    /// <summary>Chunks issued but not yet acknowledged.</summary>
    public int PendingCount => _pending.Count;

    public void Track(long offset, int length)
    {
        if (length <= 0) throw new ArgumentOutOfRangeException(nameof(length));
        // Offsets below Origin are accepted here but can never join the contiguous run, so they
        // never advance Committed.
        _pending.Add(offset, length);
    }

    /// <summary>
    /// Marks a chunk acknowledged and advances the committed cursor across every contiguous
    /// run. Returns false when the offset was not a known pending chunk (already acknowledged
    /// or never tracked), so a duplicate completion is ignored rather than double-counted.
    /// </summary>
    public bool Ack(long offset)
    {
        if (!_pending.Remove(offset, out var length)) return false;
        _acked[offset] = length;
        // Drains every buffered chunk that now starts exactly at the cursor. Example: origin 0,
        // chunks (0,4) and (4,4); acking 4 first buffers it, then acking 0 moves Committed to 4
        // and then to 8.
        while (_acked.Remove(Committed, out var run))
            Committed += run;
        return true;
    }

    /// <summary>
    /// Stops tracking a chunk that will not produce an index-correlated completion, so it no
    /// longer pins <see cref="Committed"/> and the acknowledged-later chunks behind it are
    /// never discarded. Returns false if the offset is not pending.
    /// </summary>
    public bool Forget(long offset) => _pending.Remove(offset);

    /// <summary>Stops tracking every pending chunk (used when a resume resets to its base).</summary>
    public void ForgetAll()
    {
        _pending.Clear();
        _acked.Clear();
    }
}
