/*
 * Wraps a Media Foundation H.264 decoder transform so WebRtcSessionHost can turn each Annex B
 * sample into a BGRA frame. TryCreate builds a MediaFoundationH264Decoder, which first tries a
 * fixed COM class and then enumerates hardware decoders, then software decoders. Decode sets the
 * input type on its first call, feeds one timestamped sample, and pulls output; a StreamChange
 * result sends control through ApplyOutputType, which picks NV12 or 32-bit RGB and records the
 * frame size. NV12 output is converted to BGRA with integer arithmetic, and RGB output is copied
 * directly. The host calls Decode under a lock, and the instance keeps timestamps and the
 * negotiated size between calls.
 */
using System;
using System.Runtime.InteropServices;
using SharpGen.Runtime;
using Vortice.MediaFoundation;

namespace SollaTro.WebRtc;

public static class WindowsH264Decoder
{
    public static bool TryCreate(out IWindowsH264Decoder? decoder)
    {
        // Any failure leaves decoder null and returns false, so the host treats a missing decoder
        // and a failing one the same way.
        decoder = null;
        if (!OperatingSystem.IsWindows())
            return false;
        try
        {
            var created = new MediaFoundationH264Decoder();
            if (!created.HasDecoder)
            {
                // An instance with no transform is released at once rather than handed out.
                created.Dispose();
                return false;
            }
            decoder = created;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}

public sealed class MediaFoundationH264Decoder : IWindowsH264Decoder, IDisposable
{
    /// <summary>
    /// TryProcessOutput compares ProcessOutput's result with these codes to detect output
    /// renegotiation or a request for more input.
    /// </summary>
    private static readonly Result StreamChange = new(unchecked((int)0xC00D6D60));
    private static readonly Result NeedMoreInput = new(unchecked((int)0xC00D6D72));
    private static readonly Guid Nv12 = new("3231564e-0000-0010-8000-00aa00389b71");
    private static readonly Guid MicrosoftH264DecoderClsid = new("62CE7E72-4C71-4D20-B15D-452471A32B91");
    /// <summary>
    /// Enumeration flags for MFTEnumEx; TryActivate runs once with both and then with SortAndFilter
    /// alone.
    /// </summary>
    private const uint Hardware = 4u;
    private const uint SortAndFilter = 64u;

    private readonly IMFTransform? _transform;
    private bool _inputConfigured;
    private bool _outputConfigured;
    private bool _providesSamples;
    /// <summary>
    /// Initial output buffer size: two bytes per pixel at 1920x1080, or 4,147,200 bytes.
    /// ApplyOutputType replaces it with the stream's reported size.
    /// </summary>
    private int _outBufferSize = 1920 * 1080 * 2;
    private int _width;
    private int _height;
    /// <summary>
    /// Running timestamp in Media Foundation's 100-nanosecond units, advanced by 333,333 per
    /// sample, one frame at 30 fps.
    /// </summary>
    private long _sampleTime;
    private Guid _outputSubtype = Nv12;
    /// <summary>
    /// Caps exception reports at five per decoder.
    /// </summary>
    private int _decodeErrors;

    public MediaFoundationH264Decoder()
    {
        if (!OperatingSystem.IsWindows())
            return;
        // Media Foundation must be started before transforms are created or enumerated.
        MediaFactory.MFStartup(true);

        // Prefer the built-in Microsoft decoder.
        if (TryCreateMicrosoftDecoder(out _transform))
        {
            HasDecoder = true;
            return;
        }

        // The enumeration filter matches decoders that accept H.264 video input.
        var input = new RegisterTypeInfo
        {
            GuidMajorType = MediaTypeGuids.Video,
            GuidSubtype = VideoFormatGuids.H264,
        };

        // Hardware decoders first, then software.
        if (!TryActivate(input, Hardware | SortAndFilter, out _transform)
            && !TryActivate(input, SortAndFilter, out _transform))
        {
            return;
        }

        HasDecoder = _transform is not null;
    }

    public bool HasDecoder { get; }

    /// <summary>
    /// A nonzero HRESULT, a null pointer or any exception counts as failure, which sends the
    /// constructor on to enumeration.
    /// </summary>
    private static bool TryCreateMicrosoftDecoder(out IMFTransform? transform)
    {
        transform = null;
        try
        {
            var clsid = MicrosoftH264DecoderClsid;
            var riid = typeof(IMFTransform).GUID;
            var hr = CoCreateInstance(
                ref clsid,
                IntPtr.Zero,
                1u,
                ref riid,
                out var pv);
            if (hr != 0 || pv == IntPtr.Zero)
                return false;
            transform = new IMFTransform(pv);
            return true;
        }
        catch
        {
            return false;
        }
    }

    [DllImport("ole32.dll")]
    private static extern int CoCreateInstance(
        ref Guid rclsid,
        IntPtr pUnkOuter,
        uint dwClsContext,
        ref Guid riid,
        out IntPtr ppv);

    /// <summary>
    /// Only the first enumerated entry is activated. The array from MFTEnumEx is freed after that
    /// entry has been wrapped.
    /// </summary>
    private static bool TryActivate(RegisterTypeInfo input, uint flags, out IMFTransform? transform)
    {
        transform = null;
        MediaFactory.MFTEnumEx(
            TransformCategoryGuids.VideoDecoder,
            flags,
            input,
            null,
            out var ptr,
            out var count);
        if (count == 0 || ptr == IntPtr.Zero)
            return false;
        var entry = Marshal.ReadIntPtr(ptr);
        var activate = new IMFActivate(entry);
        activate.ActivateObject<IMFTransform>(typeof(IMFTransform).GUID, out var activated);
        Marshal.FreeCoTaskMem(ptr);
        transform = activated;
        return transform is not null;
    }

    public byte[]? Decode(byte[] annexB, out int width, out int height)
    {
        // The outputs start at the last known size, so callers see it even when no frame comes
        // back.
        width = _width;
        height = _height;
        if (_transform is null || annexB is null || annexB.Length < 32)
            return null;
        try
        {
            // The input type is set on the first call only; later calls skip straight to feeding
            // samples.
            if (!_inputConfigured && !ConfigureInput())
                return null;

            using var sample = MediaFactory.MFCreateSample();
            using var buffer = MediaFactory.MFCreateMemoryBuffer(annexB.Length);
            // The sample is copied into a Media Foundation buffer. CurrentLength then marks how
            // many bytes are valid.
            buffer.Lock(out var ptr, out _, out _);
            Marshal.Copy(annexB, 0, ptr, annexB.Length);
            buffer.Unlock();
            buffer.CurrentLength = annexB.Length;
            sample.AddBuffer(buffer);
            sample.SampleTime = _sampleTime;
            sample.SampleDuration = 10_000_000 / 30;
            _sampleTime += sample.SampleDuration;

            _transform.ProcessInput(0, sample, 0);
            // Returns the first frame produced. If eight pulls bring nothing, the result is null,
            // which the host counts as a decode miss.
            for (var pass = 0; pass < 8; pass++)
            {
                var nv = TryProcessOutput();
                if (nv is not null)
                {
                    width = _width;
                    height = _height;
                    return nv;
                }
            }

            return null;
        }
        catch (Exception ex)
        {
            // The counter stops at five, so later exceptions are still returned as null but not
            // logged.
            if (_decodeErrors < 5)
            {
                _decodeErrors++;
                WebRtcSessionHost.DiagnosticSink?.Invoke("decode exception: " + ex.Message);
            }
            return null;
        }
    }

    public void Dispose()
    {
        _transform?.Dispose();
    }

    /// <summary>
    /// Pulls one output frame. Once output is configured and the transform provides its own
    /// samples, a null sample is passed; otherwise a sample is allocated with a buffer that has
    /// room for the largest expected frame.
    /// </summary>
    private byte[]? TryProcessOutput()
    {
        if (_transform is null)
            return null;

        IMFSample? allocated = null;
        OutputDataBuffer buffer;
        if (_providesSamples && _outputConfigured)
        {
            buffer = new OutputDataBuffer { StreamID = 0, Sample = null };
        }
        else
        {
            // At 1280x720 with _outBufferSize 1,382,400, this gives max(1,382,400, 1,843,200,
            // 4,147,200) = 4,147,200 bytes.
            var sz = Math.Max(_outBufferSize, Math.Max(_width * _height * 2, 1920 * 1080 * 2));
            allocated = MediaFactory.MFCreateSample();
            // The sample holds its own reference to the buffer, so ours ends with this block.
            using var outBuffer = MediaFactory.MFCreateMemoryBuffer(sz);
            allocated.AddBuffer(outBuffer);
            buffer = new OutputDataBuffer { StreamID = 0, Sample = allocated };
        }

        var result = _transform.ProcessOutput(
            ProcessOutputFlags.None,
            1,
            ref buffer,
            out _);
        // The allocated sample, or else the one the transform provided, is released on every way
        // out; buffer.Sample only wraps the allocated one again.
        using var ownedSample = allocated ?? buffer.Sample;

        // After renegotiation, the pull is retried by recursion; if ApplyOutputType fails, the
        // pull returns null.
        if (result == StreamChange)
        {
            if (!ApplyOutputType())
                return null;
            // Output type renegotiated (stream change) — keep pulling before next AU.
            return TryProcessOutput();
        }

        if (result == NeedMoreInput || result.Failure)
            return null;

        // A transform-provided sample takes precedence; otherwise the allocated one holds the
        // frame.
        var outSample = buffer.Sample ?? allocated;
        if (outSample is null || _width <= 0 || _height <= 0)
            return null;

        // Merges the sample's buffers so one copy reads the whole frame.
        using var contiguous = outSample.ConvertToContiguousBuffer();
        contiguous.Lock(out var src, out _, out var curLen);
        if (curLen <= 0)
        {
            contiguous.Unlock();
            return null;
        }

        // The size is re-read from the current output type before it is used to size RGB output.
        RefreshSizeFromCurrentType();

        // 32-bit RGB output is copied unchanged, trimmed to width*height*4 bytes, and the host
        // draws it as BGRA.
        if (_outputSubtype == VideoFormatGuids.Argb32 || _outputSubtype == VideoFormatGuids.Rgb32)
        {
            var bgraSize = Math.Max(1, _width) * Math.Max(1, _height) * 4;
            if (curLen < bgraSize)
            {
                contiguous.Unlock();
                return null;
            }
            var bgra = new byte[bgraSize];
            Marshal.Copy(src, bgra, 0, bgraSize);
            contiguous.Unlock();
            return bgra;
        }

        // Otherwise the data is taken as NV12. Its length can include padding rows, so
        // TryResolveNv12Size checks or derives the dimensions first.
        var nv12 = new byte[curLen];
        Marshal.Copy(src, nv12, 0, curLen);
        contiguous.Unlock();
        if (!TryResolveNv12Size(nv12.Length, ref _width, ref _height))
            return null;
        var bgraFromNv = Nv12ToBgra(nv12, _width, _height);
        return bgraFromNv.Length == 0 ? null : bgraFromNv;
    }

    /// <summary>
    /// FrameSize packs width into the high 32 bits and height into the low 32 bits, so 1920x1080 is
    /// (1920&lt;&lt;32)|1080. Failures keep the previous size.
    /// </summary>
    private void RefreshSizeFromCurrentType()
    {
        if (_transform is null)
            return;
        try
        {
            using var currentType = _transform.GetOutputCurrentType(0);
            var packed = ((IMFAttributes)currentType).GetUInt64(
                MediaTypeAttributeKeys.FrameSize);
            var w = (int)(packed >> 32);
            var h = (int)(packed & 0xffffffff);
            if (w > 0 && h > 0)
            {
                _width = w;
                _height = h;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Checks the current size first, then solves for height, then tries a fixed list. With width
    /// 1920, a 3,133,440-byte buffer passes the first test at height 1080, because 3,110,400 ≤
    /// 3,133,440. With height still 0, 3,110,400 bytes solves to h = 3,110,400*2/5760 = 1080.
    /// </summary>
    private static bool TryResolveNv12Size(int byteLength, ref int width, ref int height)
    {
        // Prefer current guess if it already matches an integer NV12 buffer.
        if (width > 0 && height > 0 && byteLength >= width * height * 3 / 2)
            return true;

        // Solve for height when width is known.
        if (width > 0 && width % 2 == 0)
        {
            var h = byteLength * 2 / (3 * width);
            if (h > 0 && h % 2 == 0 && width * h * 3 / 2 == byteLength)
            {
                height = h;
                return true;
            }
        }

        // Known NV12 buffer sizes (bytes = w*h*3/2).
        ReadOnlySpan<(int w, int h)> candidates =
        [
            (1664, 864),
            (1920, 1080),
            (1280, 720),
            (1600, 900),
        ];
        foreach (var (w, h) in candidates)
        {
            if (w * h * 3 / 2 == byteLength)
            {
                width = w;
                height = h;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only major type, subtype and progressive interlace are set. The output type is chosen later,
    /// by ApplyOutputType, when ProcessOutput returns StreamChange.
    /// </summary>
    private bool ConfigureInput()
    {
        if (_transform is null)
            return false;
        var type = MediaFactory.MFCreateMediaType();
        type.Set(MediaTypeAttributeKeys.MajorType, MediaTypeGuids.Video);
        type.Set(MediaTypeAttributeKeys.Subtype, VideoFormatGuids.H264);
        type.Set(MediaTypeAttributeKeys.InterlaceMode, 2u); // progressive
        _transform.SetInputType(0, type, 0);
        // Streaming messages are sent once, right after the input type, before the first
        // ProcessInput.
        _transform.ProcessMessage(TMessageType.MessageNotifyBeginStreaming, UIntPtr.Zero);
        _transform.ProcessMessage(TMessageType.MessageNotifyStartOfStream, UIntPtr.Zero);
        _inputConfigured = true;
        return true;
    }

    private bool ApplyOutputType()
    {
        if (_transform is null)
            return false;
        try
        {
            IMFMediaType? picked = null;
            var pickedSub = Guid.Empty;

            // Prefer NV12 (MFVideoFormat_NV12), then 32-bit packed RGB. Limit enumeration and
            // stop at the first index that throws.
            for (var phase = 0; phase < 2 && picked is null; phase++)
            {
                for (var i = 0; i < 64; i++)
                {
                    try
                    {
                        var candidate = _transform.GetOutputAvailableType(0, i);
                        var st = ((IMFAttributes)candidate).GetGUID(MediaTypeAttributeKeys.Subtype);
                        var ok = (phase == 0 && st == Nv12)
                            || (phase == 1 && (st == VideoFormatGuids.Argb32 || st == VideoFormatGuids.Rgb32));
                        if (!ok)
                            continue;
                        picked = candidate;
                        pickedSub = st;
                        break;
                    }
                    catch
                    {
                        break;
                    }
                }
            }

            // If no listed type matches, a bare NV12 type with only major type and subtype is set
            // instead.
            if (picked is null)
            {
                var nv12 = MediaFactory.MFCreateMediaType();
                nv12.Set(MediaTypeAttributeKeys.MajorType, MediaTypeGuids.Video);
                nv12.Set(MediaTypeAttributeKeys.Subtype, Nv12);
                picked = nv12;
                pickedSub = Nv12;
            }

            _transform.SetOutputType(0, picked, 0);
            _outputSubtype = pickedSub;

            try
            {
                // If reading FrameSize fails, the size learned earlier is kept.
                var packed = picked.GetUInt64(MediaTypeAttributeKeys.FrameSize);
                var w = (int)(packed >> 32);
                var h = (int)(packed & 0xffffffff);
                if (w > 0 && h > 0)
                {
                    _width = w;
                    _height = h;
                }
            }
            catch
            {
            }

            var info = _transform.GetOutputStreamInfo(0);
            _providesSamples = (info.Flags & 0x100) != 0; // MFT_OUTPUT_STREAM_PROVIDES_SAMPLES
            // A zero reported size falls back to the same two-bytes-per-pixel minimum
            // TryProcessOutput uses.
            _outBufferSize = info.Size > 0 ? info.Size : Math.Max(_width * _height * 2, 1920 * 1080 * 2);
            _outputConfigured = true;
            WebRtcSessionHost.DiagnosticSink?.Invoke($"decoder output {_width}x{_height} subtype={_outputSubtype}");
            // Returns false while the size is still unknown, so TryProcessOutput gives up on this
            // pull.
            return _width > 0 && _height > 0;
        }
        catch (Exception ex)
        {
            WebRtcSessionHost.DiagnosticSink?.Invoke("decoder ApplyOutputType failed: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Integer YUV-to-RGB conversion with coefficients scaled by 256. For example, Y=235 with
    /// U=V=128 gives c=298*219=65262 and r=(65262+128)&gt;&gt;8=255, while Y=16 gives 0.
    /// </summary>
    private static unsafe byte[] Nv12ToBgra(byte[] nv12, int width, int height)
    {
        var yBytes = width * height;
        if (nv12.Length < yBytes * 3 / 2 || width <= 0 || height <= 0)
            return Array.Empty<byte>();

        var bgra = new byte[width * height * 4];
        fixed (byte* src = nv12)
        fixed (byte* dst = bgra)
        {
            var y = src;
            // The Y plane fills two thirds of the buffer and UV the rest, so a height the decoder
            // aligned (1088 rows for 1080p) moves UV past width*height.
            var uv = src + nv12.Length * 2 / 3;
            for (var row = 0; row < height; row++)
            {
                for (var col = 0; col < width; col++)
                {
                    var yy = y[row * width + col] - 16;
                    // Each 2x2 block of pixels shares one interleaved U,V pair. row/2 picks the
                    // chroma row and col&~1 the even column, so pixel (5,7) reads offset
                    // 2*width+6.
                    var uvIndex = (row / 2) * width + (col & ~1);
                    var u = uv[uvIndex] - 128;
                    var v = uv[uvIndex + 1] - 128;
                    var c = 298 * yy;
                    var r = (c + 409 * v + 128) >> 8;
                    var g = (c - 100 * u - 208 * v + 128) >> 8;
                    var b = (c + 516 * u + 128) >> 8;
                    var o = (row * width + col) * 4;
                    dst[o] = (byte)Math.Clamp(b, 0, 255);
                    dst[o + 1] = (byte)Math.Clamp(g, 0, 255);
                    dst[o + 2] = (byte)Math.Clamp(r, 0, 255);
                    dst[o + 3] = 255;
                }
            }
        }
        return bgra;
    }
}
