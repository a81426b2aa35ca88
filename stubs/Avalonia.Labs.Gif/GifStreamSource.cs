// Stand-in for the unserved Avalonia.Labs.Gif package: only the members SollaTro calls. Frames are
// decoded with SkiaSharp's SKCodec, as EarnMorePointView decodes its coin animation.
using System.Runtime.InteropServices;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using SkiaSharp;

namespace Avalonia.Labs.Gif;

/// <summary>An animated image that <see cref="GifImage"/> can show.</summary>
public interface IGifSource
{
    PixelSize Size { get; }
}

/// <summary>A GIF decoded from a stream into composited frames with their delays.</summary>
public sealed class GifStreamSource : IGifSource, IDisposable
{
    private readonly List<Bitmap> _frames = [];
    private readonly List<TimeSpan> _delays = [];

    private GifStreamSource(PixelSize size) => Size = size;

    public PixelSize Size { get; }

    internal IReadOnlyList<Bitmap> Frames => _frames;

    internal IReadOnlyList<TimeSpan> Delays => _delays;

    /// <summary>Decodes every frame; data that is not a GIF throws InvalidDataException.</summary>
    public static GifStreamSource FromStream(Stream stream)
    {
        var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        buffer.Position = 0;
        using var codec = SKCodec.Create(buffer) ?? throw new InvalidDataException("Not a decodable image.");
        if (codec.EncodedFormat != SKEncodedImageFormat.Gif)
            throw new InvalidDataException($"Not a GIF ({codec.EncodedFormat}).");

        var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
        var frameInfo = codec.FrameInfo;
        var count = Math.Max(codec.FrameCount, 1);
        var rendered = new SKBitmap?[count];
        var source = new GifStreamSource(new PixelSize(info.Width, info.Height));
        try
        {
            for (var i = 0; i < count; i++)
            {
                var required = frameInfo.Length > i ? frameInfo[i].RequiredFrame : -1;
                // A frame that builds on an earlier one starts from that composited frame.
                var frame = required >= 0 && rendered[required] is { } prior ? prior.Copy() : new SKBitmap(info);
                rendered[i] = frame;
                var result = codec.GetPixels(frame.Info, frame.GetPixels(), new SKCodecOptions(i, required >= 0 ? required : -1));
                if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                    throw new InvalidDataException($"GIF frame {i} failed: {result}");
                source._frames.Add(ToBitmap(frame));
                var ms = frameInfo.Length > i ? frameInfo[i].Duration : 100;
                source._delays.Add(TimeSpan.FromMilliseconds(ms <= 10 ? 100 : ms));
            }
        }
        catch
        {
            source.Dispose();
            throw;
        }
        finally
        {
            foreach (var frame in rendered)
                frame?.Dispose();
        }
        return source;
    }

    private static Bitmap ToBitmap(SKBitmap frame)
    {
        var bitmap = new WriteableBitmap(new PixelSize(frame.Width, frame.Height), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Premul);
        using var target = bitmap.Lock();
        var row = new byte[frame.Width * 4];
        for (var y = 0; y < frame.Height; y++)
        {
            Marshal.Copy(frame.GetPixels() + y * frame.RowBytes, row, 0, row.Length);
            Marshal.Copy(row, 0, target.Address + y * target.RowBytes, row.Length);
        }
        return bitmap;
    }

    public void Dispose()
    {
        foreach (var frame in _frames)
            frame.Dispose();
        _frames.Clear();
        _delays.Clear();
    }
}
