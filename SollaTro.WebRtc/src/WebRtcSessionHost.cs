/*
 * Hosts a remote video session in an Avalonia control. It creates a WebRTC offer through
 * WebRtcDirectClient, accepts the answer and ICE candidates, decodes incoming H.264 samples on the
 * thread that raises VideoFrame, and draws the newest decoded frame into a WriteableBitmap on the
 * UI thread. Pointer, wheel and key events become normalized WebRtcInputMessage values sent back
 * through the same client. The expected order is CreateOfferAsync, then DrainLocalCandidates and
 * AcceptAnswerAsync, then AddRemoteCandidate for each remote candidate, and finally
 * DisconnectAsync. IceFailed is raised when the OS or decoder is unavailable, when the answer is
 * rejected, or when ICE has not connected within IceTimeoutMs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using TalbeMex.Core;
using TalbeMex.WebRtc;

namespace SollaTro.WebRtc;

public sealed class WebRtcSessionHost : UserControl
{
    /// <summary>
    /// How long WatchIceAsync waits after an accepted answer before it raises IceFailed, unless
    /// OnIceChanged has set _iceConnected by then.
    /// </summary>
    public const int IceTimeoutMs = 8000;
    private readonly Image _image;
    private WebRtcDirectClient? _client;
    private IWindowsH264Decoder? _decoder;
    /// <summary>
    /// Cancelled when ICE connects, when a new answer is accepted, or on disconnect, so a stale
    /// timer never reports a failure for the current session.
    /// </summary>
    private CancellationTokenSource? _iceTimeout;
    /// <summary>
    /// Written by OnIceChanged and DisconnectAsync, and read by the background watchers after their
    /// delays.
    /// </summary>
    private bool _iceConnected;
    /// <summary>
    /// Size of _bitmap in destination pixels, after any halving in Present; a different size forces
    /// a new bitmap.
    /// </summary>
    private int _frameWidth;
    private int _frameHeight;
    private WriteableBitmap? _bitmap;
    /// <summary>
    /// These three counters only feed Trace output. CreateOfferAsync resets them, and OnVideoFrame
    /// updates them with Interlocked because frames arrive off the UI thread.
    /// </summary>
    private int _framesDecoded;
    private int _framesReceived;
    private int _decodeMisses;
    /// <summary>
    /// Holds the newest decoded frame waiting for the UI thread. A newer frame replaces it, so slow
    /// presentation drops frames instead of queuing them.
    /// </summary>
    private byte[]? _pendingBgra;
    private int _pendingWidth;
    private int _pendingHeight;
    /// <summary>
    /// Set to 1 while a PresentLatest call is queued, so a burst of frames posts only one
    /// dispatcher item.
    /// </summary>
    private int _presentPosted;
    /// <summary>
    /// Set to 1 while a decode runs; samples that arrive in the meantime are dropped, not queued.
    /// </summary>
    private int _decoding;
    /// <summary>
    /// Serializes Decode calls, because the decoder keeps timestamps and negotiated output state
    /// between calls.
    /// </summary>
    private readonly object _decodeGate = new();

    public event EventHandler? IceFailed;
    /// <summary>
    /// Static so MediaFoundationH264Decoder can report through it too; exceptions are swallowed
    /// only for calls made through Trace.
    /// </summary>
    public static Action<string>? DiagnosticSink { get; set; }

    public WebRtcSessionHost()
    {
        // Focusable lets OnPointerPressed take keyboard focus, so KeyDown and KeyUp reach OnKey.
        Focusable = true;
        Background = Brushes.Black;
        _image = new Image { Stretch = Stretch.Uniform };
        Content = _image;
        PointerPressed += OnPointerPressed;
        PointerMoved += OnPointerMoved;
        PointerReleased += OnPointerReleased;
        PointerWheelChanged += OnPointerWheel;
        KeyDown += (_, e) => OnKey(e, "down");
        KeyUp += (_, e) => OnKey(e, "up");
    }

    /// <summary>
    /// True from a successful CreateOfferAsync until DisconnectAsync, whether or not ICE ever
    /// connects.
    /// </summary>
    public bool IsSessionActive => _client is not null;

    public async Task<string?> CreateOfferAsync(CancellationToken cancellationToken = default)
    {
        // Any earlier session is torn down first, so a repeated call replaces the old client
        // instead of leaving both attached to the bitmap.
        await DisconnectAsync().ConfigureAwait(true);
        if (!OperatingSystem.IsWindows())
        {
            IceFailed?.Invoke(this, EventArgs.Empty);
            return null;
        }

        // The decoder is created once and kept across sessions; if it cannot be created, no offer
        // is made.
        _decoder ??= WindowsH264Decoder.TryCreate(out var created) ? created : null;
        if (_decoder is null)
        {
            Trace("decoder unavailable");
            IceFailed?.Invoke(this, EventArgs.Empty);
            return null;
        }

        Trace("creating offer");
        _framesDecoded = 0;
        _framesReceived = 0;
        _decodeMisses = 0;
        _client = await WebRtcDirectClient.CreateOfferAsync(cancellationToken: cancellationToken).ConfigureAwait(true);
        // DisconnectAsync detaches exactly these two handlers.
        _client.IceConnectedChanged += OnIceChanged;
        _client.VideoFrame += OnVideoFrame;
        _iceConnected = false;
        Trace($"offer ready sdpChars={_client.LocalSdp?.Length ?? 0}");
        return _client.LocalSdp;
    }

    /// <summary>
    /// Lazy iterator: LocalCandidates is read when the caller enumerates, and the result is empty
    /// without a client.
    /// </summary>
    public IEnumerable<WebRtcIceCandidate> DrainLocalCandidates()
    {
        if (_client is null)
            yield break;
        foreach (var candidate in _client.LocalCandidates)
        {
            yield return new WebRtcIceCandidate
            {
                Candidate = candidate.candidate,
                SdpMid = candidate.sdpMid,
                SdpMLineIndex = candidate.sdpMLineIndex,
            };
        }
    }

    public async Task<bool> AcceptAnswerAsync(string sdp, CancellationToken cancellationToken = default)
    {
        // A missing offer or a blank answer returns false without raising IceFailed.
        if (_client is null || string.IsNullOrWhiteSpace(sdp))
            return false;
        if (!await _client.AcceptAnswerAsync(sdp, cancellationToken: cancellationToken).ConfigureAwait(true))
        {
            Trace("setRemoteDescription(answer) failed");
            IceFailed?.Invoke(this, EventArgs.Empty);
            return false;
        }

        Trace("answer accepted; watching ICE");
        // Cancelling the previous timer keeps only one watcher per accepted answer.
        _iceTimeout?.Cancel();
        _iceTimeout = new CancellationTokenSource();
        // Not awaited; the watcher raises IceFailed on its own after IceTimeoutMs.
        _ = WatchIceAsync(_iceTimeout.Token);
        return true;
    }

    public void AddRemoteCandidate(WebRtcIceCandidate candidate)
    {
        // Candidates that arrive before an offer or after a disconnect are dropped.
        _client?.AddCandidate(candidate);
    }

    public async Task DisconnectAsync()
    {
        // The timer is cancelled first so a deliberate disconnect does not later surface as an ICE
        // timeout.
        _iceTimeout?.Cancel();
        _iceTimeout = null;
        _iceConnected = false;
        // The field is cleared before the awaited disposal, so IsSessionActive turns false and
        // input sends stop at once.
        var client = _client;
        _client = null;
        if (client is not null)
        {
            client.IceConnectedChanged -= OnIceChanged;
            client.VideoFrame -= OnVideoFrame;
            await client.DisposeAsync().ConfigureAwait(true);
        }
    }

    private async Task WatchIceAsync(CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(IceTimeoutMs, cancellationToken).ConfigureAwait(true);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        if (!_iceConnected)
        {
            Trace($"ICE timeout after {IceTimeoutMs}ms");
            // The event is marshalled to the UI thread because the continuation after the delay
            // may not be running there.
            await Dispatcher.UIThread.InvokeAsync(() => IceFailed?.Invoke(this, EventArgs.Empty));
        }
    }

    /// <summary>
    /// Only the change to connected is acted on; a later loss of connection does not reset
    /// _iceConnected.
    /// </summary>
    private void OnIceChanged(bool connected)
    {
        if (!connected)
            return;
        _iceConnected = true;
        _iceTimeout?.Cancel();
        Trace("ICE connected");
        _ = WatchFirstFrameAsync();
    }

    /// <summary>
    /// Logs at most four progress lines, at 3, 6, 9 and 12 seconds after ICE connects, and stops
    /// early once a frame decodes or DisconnectAsync clears _iceConnected.
    /// </summary>
    private async Task WatchFirstFrameAsync()
    {
        for (var second = 3; second <= 12; second += 3)
        {
            try
            {
                await Task.Delay(3000).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            if (_framesDecoded > 0 || !_iceConnected)
                return;
            Trace($"waiting for video after ICE {second}s received={_framesReceived} decodeMisses={_decodeMisses}");
        }
    }

    private void OnVideoFrame(byte[] sample)
    {
        if (Interlocked.Increment(ref _framesReceived) == 1)
            Trace($"first RTP sample bytes={sample.Length}");
        // Samples shorter than 32 bytes are ignored; Decode applies the same minimum.
        if (_decoder is null || sample.Length < 32)
            return;
        // If another thread is already decoding, this sample is skipped.
        if (Interlocked.CompareExchange(ref _decoding, 1, 0) != 0)
            return;
        byte[]? bgra = null;
        int width = 0, height = 0;
        try
        {
            lock (_decodeGate)
                bgra = _decoder.Decode(sample, out width, out height);
        }
        catch (Exception ex)
        {
            Trace("decode crash: " + ex.Message);
            return;
        }
        finally
        {
            // The flag is cleared in finally, so a throwing decoder does not block later samples.
            Interlocked.Exchange(ref _decoding, 0);
        }

        // A null result is normal while the decoder waits for more input. The length check
        // protects Present from a short buffer: 1280x720 needs 3,686,400 bytes.
        if (bgra is null || width <= 0 || height <= 0 || bgra.Length < width * height * 4)
        {
            var misses = Interlocked.Increment(ref _decodeMisses);
            // Only the 1st and 60th misses are logged, which keeps a stalled stream from flooding
            // the sink.
            if (misses is 1 or 60)
                Trace($"decode miss count={misses} sampleBytes={sample.Length}");
            return;
        }

        if (Interlocked.Increment(ref _framesDecoded) == 1)
            Trace($"first frame decoded {width}x{height} bytes={bgra.Length}");
        // Width and height are stored before the buffer swap, and PresentLatest takes the buffer
        // before reading them.
        Volatile.Write(ref _pendingWidth, width);
        Volatile.Write(ref _pendingHeight, height);
        Interlocked.Exchange(ref _pendingBgra, bgra);
        // Only the caller that flips the flag from 0 to 1 posts; other callers just replace
        // _pendingBgra, which the queued call picks up.
        if (Interlocked.CompareExchange(ref _presentPosted, 1, 0) == 0)
            Dispatcher.UIThread.Post(PresentLatest, DispatcherPriority.Background);
    }

    private void PresentLatest()
    {
        try
        {
            // Exchange empties the slot, so each stored frame is presented at most once.
            var bgra = Interlocked.Exchange(ref _pendingBgra, null);
            var w = Volatile.Read(ref _pendingWidth);
            var h = Volatile.Read(ref _pendingHeight);
            if (bgra is null || w <= 0 || h <= 0)
                return;
            Present(bgra, w, h);
        }
        catch (Exception ex)
        {
            Trace("present crash: " + ex.Message);
        }
        finally
        {
            // The flag is cleared before the re-check, so a frame stored during Present either
            // posts itself or is caught here. The CompareExchange keeps this to a single post.
            Interlocked.Exchange(ref _presentPosted, 0);
            if (Volatile.Read(ref _pendingBgra) is not null
                && Interlocked.CompareExchange(ref _presentPosted, 1, 0) == 0)
            {
                Dispatcher.UIThread.Post(PresentLatest, DispatcherPriority.Background);
            }
        }
    }

    private unsafe void Present(byte[] bgra, int width, int height)
    {
        // checked turns an overflowing size into an exception, which PresentLatest catches and
        // traces.
        var sourceBytes = checked(width * height * 4);
        if (bgra.Length < sourceBytes)
            return;

        // Frames 2560 or more pixels wide are halved by taking every other pixel and row, so
        // 3840x2160 becomes 1920x1080; narrower frames are copied 1:1.
        var sourceStep = width >= 2560 ? 2 : 1;
        var dstW = width / sourceStep;
        var dstH = height / sourceStep;
        if (dstW < 2 || dstH < 2)
            return;

        // The bitmap is reallocated only when the destination size changes, and the Image is
        // pointed at the new bitmap.
        if (_bitmap is null || _frameWidth != dstW || _frameHeight != dstH)
        {
            _frameWidth = dstW;
            _frameHeight = dstH;
            _bitmap = new WriteableBitmap(
                new PixelSize(dstW, dstH),
                new Vector(96, 96),
                PixelFormat.Bgra8888,
                AlphaFormat.Opaque);
            _image.Source = _bitmap;
        }

        using var fb = _bitmap.Lock();
        // Destination rows may be padded, so each row starts at y*RowBytes rather than y*dstW*4.
        var dstStride = fb.RowBytes;
        var srcStride = width * 4;
        if (dstStride < dstW * 4)
        {
            Trace($"present bad stride dst={dstStride} need={dstW * 4}");
            return;
        }
        var dst = (byte*)fb.Address;
        fixed (byte* src = bgra)
        {
            for (var y = 0; y < dstH; y++)
            {
                var srcRow = src + (y * sourceStep * srcStride);
                var dstRow = dst + (y * dstStride);
                for (var x = 0; x < dstW; x++)
                {
                    var srcPixel = srcRow + (x * sourceStep * 4);
                    var dstPixel = dstRow + (x * 4);
                    dstPixel[0] = srcPixel[0];
                    dstPixel[1] = srcPixel[1];
                    dstPixel[2] = srcPixel[2];
                    // Alpha is forced to 255 to match the AlphaFormat.Opaque bitmap.
                    dstPixel[3] = 255;
                }
            }
        }
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        Focus();
        var point = e.GetCurrentPoint(this);
        // If any button is held, the message is "down"; a press with none of the three buttons
        // reported is sent as "move".
        var action = point.Properties.IsLeftButtonPressed
            || point.Properties.IsRightButtonPressed
            || point.Properties.IsMiddleButtonPressed
            ? "down"
            : "move";
        // Button codes are 0 for left or none, 1 for right and 2 for middle, the same encoding
        // OnPointerReleased uses.
        SendPointer(action, e.GetPosition(this), ButtonOf(point.Properties));
        e.Handled = true;
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!IsSessionActive)
            return;
        SendPointer("move", e.GetPosition(this), 0);
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // InitialPressMouseButton is used because the button is no longer down when the release
        // arrives.
        var button = e.InitialPressMouseButton switch
        {
            MouseButton.Right => 1,
            MouseButton.Middle => 2,
            _ => 0,
        };
        SendPointer("up", e.GetPosition(this), button);
    }

    private void OnPointerWheel(object? sender, PointerWheelEventArgs e)
    {
        var p = e.GetPosition(this);
        // One wheel step (Delta.Y of 1.0) is sent as 120. Larger values are clamped to the short
        // range, so 300 steps become 32767.
        Send(new WebRtcInputMessage
        {
            Kind = "wheel",
            Action = "move",
            X = Normalize(p.X, Bounds.Width),
            Y = Normalize(p.Y, Bounds.Height),
            Delta = (int)Math.Clamp(e.Delta.Y * 120, short.MinValue, short.MaxValue),
        });
        e.Handled = true;
    }

    private void OnKey(KeyEventArgs e, string action)
    {
        var virtualKey = WebRtcVirtualKey.FromAvalonia(e.Key);
        // Unmapped keys are left unhandled, so Avalonia can still route them elsewhere.
        if (virtualKey == 0)
            return;
        Send(new WebRtcInputMessage
        {
            Kind = "key",
            Action = action,
            Key = virtualKey,
        });
        e.Handled = true;
    }

    private void SendPointer(string action, Point position, int button)
    {
        Send(new WebRtcInputMessage
        {
            Kind = "mouse",
            Action = action,
            X = Normalize(position.X, Bounds.Width),
            Y = Normalize(position.Y, Bounds.Height),
            Button = button,
        });
    }

    private void Send(WebRtcInputMessage message)
    {
        _client?.SendInput(message);
    }

    private static int ButtonOf(PointerPointProperties properties)
    {
        if (properties.IsRightButtonPressed)
            return 1;
        if (properties.IsMiddleButtonPressed)
            return 2;
        return 0;
    }

    /// <summary>
    /// Positions are fractions of the whole control, including any bars around the
    /// Uniform-stretched image. For example, x=300 on a 600-wide control sends 0.5, and a zero size
    /// sends 0.
    /// </summary>
    private static double Normalize(double value, double size) =>
        size <= 0 ? 0 : Math.Clamp(value / size, 0, 1);

    /// <summary>
    /// Exceptions from the sink are swallowed, so diagnostics cannot break decoding or UI
    /// callbacks.
    /// </summary>
    private static void Trace(string message)
    {
        try
        {
            DiagnosticSink?.Invoke("WebRTC " + message);
        }
        catch (Exception)
        {
        }
    }
}
