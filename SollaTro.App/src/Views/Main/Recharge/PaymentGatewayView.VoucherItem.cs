/*
 * Adds a code-built voucher row to PaymentGatewayView, bound to BonusAmount and Quantity on the
 * row's data context and to texts from LocalizationService. BuildVoucherItem puts the bonus text,
 * the quantity badge and the no-bonus text side by side. All three take their visibility from the
 * same converter on BonusAmount, with the converter's result inverted for the no-bonus text.
 * CreateLocFormatBinding builds the formatted texts through the LocFormat resource.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Recharge;

namespace SollaTro.App.Views.Main.Recharge;

public partial class PaymentGatewayView : UserControl
{
    /// <summary>
    /// Builds a voucher row: the bonus text (or the no-bonus text) and a
    /// quantity badge that is shown only when the voucher carries a bonus.
    /// </summary>
    private Control BuildVoucherItem()
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8d };

        var bonusText = new TextBlock { MinWidth = 110d, VerticalAlignment = VerticalAlignment.Center };
        // The bonus text and the badge use the same visibility binding, so they appear and
        // disappear together.
        bonusText.Bind(Visual.IsVisibleProperty, new Binding("BonusAmount") { Converter = DecimalGreaterThanZeroConverter.Instance });
        bonusText.Bind(TextBlock.TextProperty, CreateLocFormatBinding("Recharge.Payment.VoucherBonusFormat", "BonusAmount"));
        panel.Children.Add(bonusText);

        var quantityBadge = new Border
        {
            CornerRadius = new CornerRadius(10d),
            Padding = new Thickness(7d, 0d, 7d, 0d),
        };
        // A resource observable, not a one-time lookup, so the badge follows later changes to
        // MainColorBrush.
        quantityBadge.Bind(Border.BackgroundProperty, quantityBadge.GetResourceObservable("MainColorBrush"));
        quantityBadge.Bind(Visual.IsVisibleProperty, new Binding("BonusAmount") { Converter = DecimalGreaterThanZeroConverter.Instance });
        var quantityText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 11d,
            Foreground = Brushes.White,
        };
        quantityText.Bind(TextBlock.TextProperty, CreateLocFormatBinding("Recharge.Payment.VoucherQuantityFormat", "Quantity"));
        quantityBadge.Child = quantityText;
        panel.Children.Add(quantityBadge);

        var noBonusText = new TextBlock { MinWidth = 110d, VerticalAlignment = VerticalAlignment.Center };
        noBonusText.Bind(TextBlock.TextProperty, new Binding("NoBonusText") { Source = LocalizationService.Instance });
        // The "Invert" parameter reverses the converter's result, so this text takes the opposite
        // visibility of the bonus text and the badge.
        noBonusText.Bind(Visual.IsVisibleProperty, new Binding("BonusAmount")
        {
            Converter = DecimalGreaterThanZeroConverter.Instance,
            ConverterParameter = "Invert",
        });
        panel.Children.Add(noBonusText);

        return panel;
    }

    /// <summary>
    /// CurrentLanguage is a second source, so the text is formatted again when the language
    /// changes, not only when the value changes. The converter is looked up once, when this binding
    /// is built. If LocFormat is not found or is not an IMultiValueConverter, the cast leaves
    /// Converter null.
    /// </summary>
    private MultiBinding CreateLocFormatBinding(string formatKey, string valuePath) => new MultiBinding
    {
        Converter = this.FindResource("LocFormat") as IMultiValueConverter,
        ConverterParameter = formatKey,
        Bindings =
        {
            new Binding(valuePath),
            new Binding("CurrentLanguage") { Source = LocalizationService.Instance },
        },
    };
}
