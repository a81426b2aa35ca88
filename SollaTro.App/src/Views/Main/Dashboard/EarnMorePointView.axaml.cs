/*
 * Plays an animated coin GIF in the Image named "EarnCoin". When the control loads, it decodes
 * every frame up front with SkiaSharp at the window's render scaling, turns each frame into an
 * Avalonia bitmap and cycles them with a dispatcher timer, giving each frame its own delay. A
 * later load reuses the frames if the scaling has not changed. Unloading stops the timer, clears
 * the image and disposes the frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using SollaTro.App.Services.Localization;
using SkiaSharp;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class EarnMorePointView : UserControl
{
    private const string CoinUri = "avares://SollaTro/Assets/Images/ani_coin.gif";
    /// <summary>
    /// Box in device-independent units; each frame is pre-sized to fit inside it at the current
    /// render scaling.
    /// </summary>
    private const double LayoutWidth = 50;
    private const double LayoutHeight = 127;

    /// <summary>
    /// Parallel lists with one delay per frame at the same index.
    /// </summary>
    private readonly List<Bitmap> _frames = [];
    private readonly List<int> _delaysMs = [];
    private Image? _coinImage;
    private DispatcherTimer? _timer;
    private int _frameIndex;
    /// <summary>
    /// Scaling the current frames were built for; 0 means no frames are built.
    /// </summary>
    private double _builtScale;

    public EarnMorePointView()
    {
        InitializeComponent();
        Loaded += (_, _) => EnsureCoin();
        Unloaded += (_, _) => ReleaseCoin();
    }

    private void EnsureCoin()
    {
        _coinImage = this.FindControl<Image>("EarnCoin");
        if (_coinImage == null) return;

        var scale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0;
        // NaN, infinite or below-1 scaling falls back to 1, so frames are never built smaller than
        // the layout box.
        if (double.IsNaN(scale) || double.IsInfinity(scale) || scale < 1)
            scale = 1.0;
        // Frames are reused only if the scaling is within 0.01 of the one they were built for, so
        // moving the window from 1.5 to 2.0 scaling rebuilds them.
        if (_frames.Count > 0 && Math.Abs(scale - _builtScale) < 0.01)
        {
            StartTimer();
            return;
        }

        try
        {
            // DecodeCoin appends to the lists, so the old frames must be cleared first.
            ReleaseFrames();
            DecodeCoin(scale);
            _builtScale = scale;
            ShowFrame(0);
            StartTimer();
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown.
            Core.Common.AppLog.Error(typeof(EarnMorePointView), "Earn More Points coin animation failed to load", ex);
        }
    }

    private void DecodeCoin(double scale)
    {
        using var asset = AssetLoader.Open(new Uri(CoinUri));
        var buffer = new MemoryStream();
        asset.CopyTo(buffer);
        buffer.Position = 0;

        using var codec = SKCodec.Create(buffer)
            ?? throw new InvalidDataException("ani_coin.gif could not be decoded.");
        var frameInfoArray = codec.FrameInfo;
        // A FrameCount of 0 is treated as one frame.
        var frameCount = Math.Max(codec.FrameCount, 1);
        var rendered = new SKBitmap[frameCount];
        try
        {
            var sourceInfo = new SKImageInfo(
                codec.Info.Width,
                codec.Info.Height,
                SKColorType.Bgra8888,
                SKAlphaType.Premul);
            // Uniform fit to the scaled box: a 200x200 source at scaling 1 gives min(50/200,
            // 127/200) = 0.25, so the output is 50x50.
            var fitScale = Math.Min(
                LayoutWidth * scale / sourceInfo.Width,
                LayoutHeight * scale / sourceInfo.Height);
            var outputWidth = Math.Max(1, (int)Math.Round(sourceInfo.Width * fitScale));
            var outputHeight = Math.Max(1, (int)Math.Round(sourceInfo.Height * fitScale));
            var sampling = new SKSamplingOptions(SKCubicResampler.Mitchell);
            for (var index = 0; index < frameCount; index++)
            {
                var requiredFrame = frameInfoArray.Length > index
                    ? frameInfoArray[index].RequiredFrame
                    : -1;
                // A frame that builds on an earlier one starts from a copy of that fully rendered
                // frame so the codec can draw over it; otherwise it starts from a blank bitmap.
                var frame = requiredFrame >= 0 &&
                    rendered[requiredFrame] is { } requiredBitmap
                        ? requiredBitmap.Copy()
                        : new SKBitmap(sourceInfo);
                // Tells the codec which earlier frame the buffer already holds.
                var priorFrame = requiredFrame >= 0 ? requiredFrame : -1;
                var result = codec.GetPixels(
                    frame.Info,
                    frame.GetPixels(),
                    new SKCodecOptions(index, priorFrame));
                // Incomplete input still keeps the frame; any other non-success result aborts
                // decoding.
                if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                {
                    throw new InvalidDataException(
                        $"ani_coin.gif frame {index} failed: {result}");
                }

                // The full-size frame is kept so later frames can build on it; the finally block
                // disposes all of them.
                rendered[index] = frame;
                using var resized = frame.Resize(new SKImageInfo(
                    outputWidth,
                    outputHeight,
                    SKColorType.Bgra8888,
                    SKAlphaType.Premul), sampling)
                    ?? throw new InvalidDataException($"ani_coin.gif frame {index} could not be resampled.");
                _frames.Add(CopyToAvaloniaBitmap(resized));
                var frameDuration = frameInfoArray.Length > index
                    ? frameInfoArray[index].Duration
                    : 100;
                // Durations of 10 ms or less become 100 ms, so a 0 delay plays at 100 ms.
                _delaysMs.Add(frameDuration <= 10 ? 100 : frameDuration);
            }
        }
        finally
        {
            foreach (var frame in rendered)
                frame?.Dispose();
        }
    }

    /// <summary>
    /// Copies row by row because the source and destination row strides may differ; only Width*4
    /// bytes per row are moved.
    /// </summary>
    private static Bitmap CopyToAvaloniaBitmap(SKBitmap source)
    {
        var bitmap = new WriteableBitmap(
            new PixelSize(source.Width, source.Height),
            new Vector(96, 96),
            Avalonia.Platform.PixelFormat.Bgra8888,
            AlphaFormat.Premul);
        using var destination = bitmap.Lock();
        var rowBytes = source.Width * 4;
        var row = new byte[rowBytes];
        var sourcePixels = source.GetPixels();
        for (var y = 0; y < source.Height; y++)
        {
            System.Runtime.InteropServices.Marshal.Copy(
                IntPtr.Add(sourcePixels, y * source.RowBytes),
                row,
                0,
                rowBytes);
            System.Runtime.InteropServices.Marshal.Copy(
                row,
                0,
                IntPtr.Add(destination.Address, y * destination.RowBytes),
                rowBytes);
        }

        return bitmap;
    }

    private void ShowFrame(int index)
    {
        if (_coinImage == null || _frames.Count == 0) return;
        // Wraps past the last frame back to 0.
        _frameIndex = index % _frames.Count;
        _coinImage.Source = _frames[_frameIndex];
    }

    private void StartTimer()
    {
        // A single frame needs no animation.
        if (_frames.Count < 2) return;

        _timer ??= new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(_delaysMs[0]) };
        // Removing the handler before adding it keeps repeated loads from subscribing twice.
        _timer.Tick -= OnTick;
        _timer.Tick += OnTick;
        _timer.Interval = TimeSpan.FromMilliseconds(_delaysMs[_frameIndex]);
        _timer.Start();
    }

    private void OnTick(object? sender, EventArgs e)
    {
        if (_frames.Count == 0) return;
        ShowFrame(_frameIndex + 1);
        // The interval is set after advancing, so each frame stays on screen for its own delay.
        if (_timer != null)
            _timer.Interval = TimeSpan.FromMilliseconds(_delaysMs[_frameIndex]);
    }

    private void ReleaseCoin()
    {
        if (_timer != null)
        {
            _timer.Stop();
            _timer.Tick -= OnTick;
        }
        if (_coinImage != null)
            _coinImage.Source = null;
        ReleaseFrames();
    }

    /// <summary>
    /// Resets the scaling to 0 so the next EnsureCoin rebuilds the frames; the timer is left as it
    /// is.
    /// </summary>
    private void ReleaseFrames()
    {
        foreach (var frame in _frames)
            frame.Dispose();

        _frames.Clear();
        _delaysMs.Clear();
        _frameIndex = 0;
        _builtScale = 0;
    }
}
