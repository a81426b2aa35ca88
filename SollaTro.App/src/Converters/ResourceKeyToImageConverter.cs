using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using SollaTro.App.ViewModels.DialogsCommon;

namespace SollaTro.App.Converters;

/// <summary>
/// The image under a resource key of the application (theme dictionaries included); a dialog icon
/// is taken as its key. Unknown keys give null.
/// </summary>
public sealed class ResourceKeyToImageConverter : IValueConverter
{
    public static readonly ResourceKeyToImageConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var key = value is DialogIcon icon ? icon.ResourceKey() : value as string;
        return key is not null && Application.Current is { } app
               && app.TryGetResource(key, app.ActualThemeVariant, out var resource)
            ? resource is IImage or IBrush ? resource : null
            : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
