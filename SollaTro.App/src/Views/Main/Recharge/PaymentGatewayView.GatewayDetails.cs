/*
 * Builds, in code, the payment-method block of the recharge modals: a localized caption, the
 * gateway title and an optional discount area. Text comes from bindings on the inherited
 * DataContext (Title, DiscountText, OriginalAmountText). Captions and currency units come from the
 * LocalizationService singleton. Null checks on the two amount properties switch visibility
 * between the three layouts. With DiscountText null, only caption and title show. Otherwise
 * OriginalAmountText picks either the plain discount row or the struck-through base plus total.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Views.Main.Recharge;

/// <summary>
/// Gateway-aware title + discount details for the recharge modals.
/// Three states:
/// <list type="bullet">
///   <item>Title only (e.g. "Crypto currency")</item>
///   <item>Title + discount text</item>
///   <item>Title + strikethrough base + new total</item>
/// </list>
/// </summary>
public partial class PaymentGatewayView : UserControl
{
    /// <summary>
    /// Setting Source makes the path resolve against the localization service instead of the
    /// DataContext, so each path names a property on that service.
    /// </summary>
    private static Binding Localized(string path) =>
        new Binding(path) { Source = LocalizationService.Instance };

    /// <summary>
    /// Each call returns a fresh, detached tree. Its unsourced bindings stay unresolved until the
    /// tree is placed under a control whose DataContext exposes Title, DiscountText and
    /// OriginalAmountText.
    /// </summary>
    private static Control BuildGatewayDetails()
    {
        var root = new StackPanel { Spacing = 2 };

        var caption = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.6,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        caption.Bind(TextBlock.TextProperty, Localized("PaymentMethod"));
        root.Children.Add(caption);

        var title = new TextBlock
        {
            FontSize = 19,
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        // Binding to a resource observable follows the brush found in resources reachable from the
        // control once it is attached, so later resource changes reach the title. A one-time
        // lookup here would find nothing, because the control has no parent yet.
        title.Bind(TextBlock.ForegroundProperty, title.GetResourceObservable("MainColorBrush"));
        root.Children.Add(title);

        var discountPanel = new StackPanel
        {
            Spacing = 0,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        // Only a null DiscountText hides the whole discount area. An empty string still counts as
        // not null and leaves the panel visible.
        discountPanel.Bind(Visual.IsVisibleProperty,
            new Binding("DiscountText") { Converter = ObjectConverters.IsNotNull });
        root.Children.Add(discountPanel);

        // Discount without a base amount.
        var simpleDiscount = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 2,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        // This IsNull check and the IsNotNull check on comparison are mutually exclusive. Example:
        // DiscountText set with OriginalAmountText null shows only this row, and setting
        // OriginalAmountText swaps it for the comparison rows.
        simpleDiscount.Bind(Visual.IsVisibleProperty,
            new Binding("OriginalAmountText") { Converter = ObjectConverters.IsNull });
        discountPanel.Children.Add(simpleDiscount);

        var simpleValue = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
        };
        simpleValue.Bind(TextBlock.TextProperty, new Binding("DiscountText"));
        simpleValue.Bind(TextBlock.ForegroundProperty, simpleValue.GetResourceObservable("GreenBrush"));
        simpleDiscount.Children.Add(simpleValue);

        var simpleUnit = new TextBlock
        {
            Opacity = 0.6,
            FontSize = 11,
        };
        simpleUnit.Bind(TextBlock.TextProperty, Localized("CurrencyUnit"));
        simpleDiscount.Children.Add(simpleUnit);

        // Struck-through base amount followed by the new total.
        var comparison = new StackPanel
        {
            Spacing = 0,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        comparison.Bind(Visual.IsVisibleProperty,
            new Binding("OriginalAmountText") { Converter = ObjectConverters.IsNotNull });
        discountPanel.Children.Add(comparison);

        var baseRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 2,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        comparison.Children.Add(baseRow);

        var baseValue = new TextBlock
        {
            TextDecorations = TextDecorations.Strikethrough,
            Foreground = new ImmutableSolidColorBrush(0xFFFF8C00),
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
        };
        baseValue.Bind(TextBlock.TextProperty, new Binding("OriginalAmountText"));
        baseRow.Children.Add(baseValue);

        var baseUnit = new TextBlock
        {
            TextDecorations = TextDecorations.Strikethrough,
            Opacity = 0.45,
            FontSize = 11,
        };
        baseUnit.Bind(TextBlock.TextProperty, Localized("CurrencyUnit"));
        baseRow.Children.Add(baseUnit);

        var totalRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 2,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        comparison.Children.Add(totalRow);

        var totalValue = new TextBlock
        {
            Foreground = new ImmutableSolidColorBrush(0xFFE53935),
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
        };
        // In comparison mode DiscountText is shown as the new total. The simple row binds the same
        // property as a discount amount, so its meaning depends on whether OriginalAmountText is
        // set.
        totalValue.Bind(TextBlock.TextProperty, new Binding("DiscountText"));
        totalRow.Children.Add(totalValue);

        var totalUnit = new TextBlock
        {
            Opacity = 0.6,
            FontSize = 11,
        };
        totalUnit.Bind(TextBlock.TextProperty, Localized("CurrencyUnit"));
        totalRow.Children.Add(totalUnit);

        return root;
    }
}
