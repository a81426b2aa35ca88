using System.Runtime.InteropServices;
using System.Threading;
using Avalonia.Threading;

namespace SollaTro.Rdp;

/// <summary>
/// Hands FreeRDP's GDI surface to the UI as an owned copy, dropping frames the UI has not
/// picked up yet.
///
/// The surface belongs to the libirdrpcore shim and is overwritten by the next decode, so it
/// cannot be aliased; and draining one Dispatcher item per frame would let a fast remote queue
/// unbounded copies. One copy is kept in flight and buffers are reused, so the worst case is a
/// copy already running while one more sits pending.
///
/// Separated from the client so it is testable without libirdrpcore.
/// </summary>
internal sealed class MacRdpFramePump
{
    private readonly object _gate = new();
    private readonly Action<byte[], int, int, int> _publish;
    private byte[]? _latest;
    private byte[]? _spare;
    private int _width;
    private int _height;
    private int _stride;
    /// <summary>
    /// 1 while a Drain is posted or running; guards against queuing more than one.
    /// </summary>
    private int _posted;

    /// <param name="publish">Called on the UI thread with an owned copy.</param>
    public MacRdpFramePump(Action<byte[], int, int, int> publish)
    {
        _publish = publish;
    }

    /// <summary>
    /// Called from the native session thread, so it must not block for long.
    /// Invalid or oversized surfaces are ignored.
    /// </summary>
    public void Submit(nint source, int width, int height, int stride)
    {
        // A stride under width * 4 cannot hold a BGRA row, so the frame is dropped.
        if (source == nint.Zero || width <= 0 || height <= 0 || stride < width * 4)
        {
            return;
        }

        long bytes = (long)stride * height;
        // Caps one frame at 64 MiB; for example 3840 x 2160 at 15360 stride is about 33 MB and
        // passes.
        if (bytes <= 0 || bytes > 64L * 1024 * 1024)
        {
            return;
        }
        int length = (int)bytes;

        byte[] dst;
        lock (_gate)
        {
            // A spare too small for this frame is left in place and a new buffer is allocated
            // instead.
            if (_spare is not null && _spare.Length >= length)
            {
                dst = _spare;
                _spare = null;
            }
            else
            {
                dst = new byte[length];
            }
        }

        // Copied outside the lock so a long copy does not block Drain.
        Marshal.Copy(source, dst, 0, length);

        lock (_gate)
        {
            if (_latest is not null)
            {
                // An unshown frame is replaced; its buffer becomes the spare, so at most one frame
                // waits.
                _spare = _latest;
            }
            _latest = dst;
            _width = width;
            _height = height;
            _stride = stride;
        }

        Schedule();
    }

    private void Schedule()
    {
        // Only the caller that flips 0 to 1 posts, so bursts queue one Drain.
        if (Interlocked.CompareExchange(ref _posted, 1, 0) != 0)
        {
            return;
        }
        Dispatcher.UIThread.Post(Drain, DispatcherPriority.Background);
    }

    private void Drain()
    {
        byte[]? pending;
        int width, height, stride;
        lock (_gate)
        {
            pending = _latest;
            _latest = null;
            width = _width;
            height = _height;
            stride = _stride;
        }

        if (pending is null)
        {
            // Reached when nothing was pending; clears the flag and re-checks for the same reason
            // as the end of Drain.
            Interlocked.Exchange(ref _posted, 0);
            bool more;
            lock (_gate)
            {
                more = _latest is not null;
            }
            if (more && Interlocked.CompareExchange(ref _posted, 1, 0) == 0)
            {
                Dispatcher.UIThread.Post(Drain, DispatcherPriority.Background);
            }
            return;
        }

        try
        {
            _publish((byte[])pending.Clone(), width, height, stride);
        }
        finally
        {
            lock (_gate)
            {
                // The larger buffer is kept as spare so the next frame is more likely to fit
                // without allocating.
                if (_spare is null || pending.Length > _spare.Length)
                {
                    _spare = pending;
                }
            }
        }

        // Something may have arrived while publishing; only loop if it did, so an idle
        // session never spins.
        bool keepGoing;
        lock (_gate)
        {
            keepGoing = _latest is not null;
        }
        if (keepGoing)
        {
            // Post rather than recurse so input and other Background work can interleave.
            Dispatcher.UIThread.Post(Drain, DispatcherPriority.Background);
            return;
        }

        // Clear the flag, then re-probe: a frame submitted while the flag was still set would
        // otherwise be left with nothing to drain it.
        Interlocked.Exchange(ref _posted, 0);
        lock (_gate)
        {
            keepGoing = _latest is not null;
        }
        if (keepGoing && Interlocked.CompareExchange(ref _posted, 1, 0) == 0)
        {
            Dispatcher.UIThread.Post(Drain, DispatcherPriority.Background);
        }
    }
}
