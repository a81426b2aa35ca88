using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SollaTro.Sync;

/// <summary>Short link drops must not fail active uploads/downloads outright.</summary>
public static class TransferNetworkGate
{
    /// <summary>
    /// The loop below checks every 200 ms, so the grace period covers about 15 checks.
    /// </summary>
    public static readonly TimeSpan LinkDropGrace = TimeSpan.FromSeconds(3);

    /// <summary>
    /// This is an int rather than a bool so that Volatile.Read and Volatile.Write can be used. 1
    /// means online, and the gate starts online.
    /// </summary>
    private static int _online = 1;

    public static bool IsOnline
    {
        get => Volatile.Read(ref _online) == 1;
        set => Volatile.Write(ref _online, value ? 1 : 0);
    }

    /// <summary>
    /// Blocks until back online or until the caller should stop.
    /// Always call from the active transfer worker thread — never hold UI.
    /// </summary>
    public static bool WaitUntilOnline(Func<bool> shouldStop)
    {
        // The 500 ms poll means a stop request is seen within about half a second even while
        // offline.
        while (!IsOnline)
        {
            if (shouldStop()) return true;
            Thread.Sleep(500);
        }
        // After reconnecting, ask once more, so a stop requested during the wait still wins.
        return shouldStop();
    }

    /// <summary>
    /// After a network failure, pause briefly for Wi‑Fi/VPN flaps.
    /// Returns true if the link dropped (or the caller asked to stop during the pause);
    /// <paramref name="shouldAbort"/> then tells whether the transfer should stop.
    /// Returns false if the link stayed up for the whole grace period.
    /// </summary>
    public static bool TryWaitOutLinkDrop(Func<bool> shouldStop, out bool shouldAbort)
    {
        shouldAbort = false;
        if (!IsOnline)
        {
            shouldAbort = WaitUntilOnline(shouldStop);
            return true;
        }

        // TickCount64 does not follow wall-clock changes and does not wrap, so the deadline can
        // neither stretch nor jump.
        var deadline = Environment.TickCount64 + (long)LinkDropGrace.TotalMilliseconds;
        while (IsOnline && Environment.TickCount64 < deadline)
        {
            if (shouldStop())
            {
                shouldAbort = true;
                return true;
            }
            Thread.Sleep(200);
        }

        // The link went down during the grace period, so wait with no time limit until it returns
        // or the caller stops.
        if (!IsOnline)
        {
            shouldAbort = WaitUntilOnline(shouldStop);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks the whole InnerException chain. Any IOException subtype counts, including file errors.
    /// Otherwise the message text is matched without regard to case.
    /// </summary>
    public static bool LooksLikeNetworkFailure(Exception ex)
    {
        for (Exception? cur = ex; cur != null; cur = cur.InnerException)
        {
            if (cur is SocketException or IOException or TimeoutException)
                return true;

            var msg = cur.Message ?? string.Empty;
            if (msg.Contains("connection", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("network", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("timed out", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("timeout", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("broken pipe", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("unable to connect", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("connection reset", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("no route", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("forcibly closed", StringComparison.OrdinalIgnoreCase) ||
                msg.Contains("host is unreachable", StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
}
