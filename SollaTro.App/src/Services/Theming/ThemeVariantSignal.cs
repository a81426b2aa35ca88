using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.App.Services.Theming;

/// <summary>
/// Bindings that pick theme-dependent images through a converter take this as a source: each theme
/// switch raises Version, Variant and Current, so they are evaluated again.
/// </summary>
public sealed partial class ThemeVariantSignal : ObservableObject
{
    public static ThemeVariantSignal Instance { get; } = new();

    [ObservableProperty]
    private int _version;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Current))]
    private ThemeVariant _variant = ThemeVariant.Light;

    public object Current => Variant;

    public void Set(ThemeVariant variant)
    {
        Variant = variant;
        Version++;
    }
}
