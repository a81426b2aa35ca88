using Avalonia.Data;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Services.Localization;

/// <summary>
/// <c>{loc:Translate key}</c>: binds to the service's indexer for <paramref name="key"/>, so the text
/// follows SetCulture like the <c>[key]</c> bindings do.
/// </summary>
public sealed class TranslateExtension(string key) : MarkupExtension
{
    public string Key { get; set; } = key;

    public override object ProvideValue(IServiceProvider serviceProvider) =>
        new Binding($"[{Key}]") { Source = LocalizationService.Instance, Mode = BindingMode.OneWay };
}
