using System;

namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>
/// Dashboard banner / empty-state box proportions and GIF metadata helpers.
/// </summary>
public static class DashboardBannerLayout
{
    /// <summary>Default banner art aspect: width over height.</summary>
    public const double DefaultAspectWidthOverHeight = 3.2;

    /// <summary>Height of the empty-state box (placeholder and no image), in device-independent pixels.</summary>
    public const double EmptyHeight = 150;

    /// <summary>
    /// Width over height from decoded pixel dimensions; uses <see cref="DefaultAspectWidthOverHeight"/> when dimensions are not usable.
    /// </summary>
    public static double AspectRatio(double pixelWidth, double pixelHeight) =>
        pixelWidth > 0 && pixelHeight > 0 ? pixelWidth / pixelHeight : DefaultAspectWidthOverHeight;

    /// <summary>
    /// Size that exactly fills <paramref name="availableWidth"/> while preserving the image aspect ratio (no cover crop).
    /// </summary>
    public static Avalonia.Size FitWidth(double availableWidth, double aspectWidthOverHeight, double chrome = 0)
    {
        if (aspectWidthOverHeight <= 0)
            aspectWidthOverHeight = DefaultAspectWidthOverHeight;
        // A NaN, infinite or non-positive width yields a zero size.
        if (double.IsNaN(availableWidth) || double.IsInfinity(availableWidth) || availableWidth <= 0)
            return new Avalonia.Size(0, 0);

        // Chrome is taken off the width and added back to the height. Example: width 340, chrome
        // 20, aspect 3.2 gives an image of 320x100 and a returned size of 340x120.
        var imageWidth = Math.Max(0, availableWidth - chrome);
        var imageHeight = imageWidth / aspectWidthOverHeight;
        return new Avalonia.Size(availableWidth, imageHeight + chrome);
    }

    /// <summary>
    /// Reads the logical screen width/height from a GIF header; returns false when the data is not a valid GIF.
    /// </summary>
    public static bool TryReadGifPixelSize(byte[]? bytes, out int width, out int height)
    {
        width = 0;
        height = 0;
        // Ten bytes are the minimum needed to reach offset 9.
        if (bytes == null || bytes.Length < 10)
            return false;
        if (bytes[0] != (byte)'G' || bytes[1] != (byte)'I' || bytes[2] != (byte)'F')
            return false;

        // GIF logical screen size is two little-endian 16-bit values at offsets 6-9; bytes 0x40,
        // 0x01 give 320.
        width = bytes[6] | (bytes[7] << 8);
        height = bytes[8] | (bytes[9] << 8);
        return width > 0 && height > 0;
    }
}
