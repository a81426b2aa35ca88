/*
 * Factory methods that give HistoryRechargeView's layout its converters and templates. The
 * status-brush and payment-icon converters are new instances on each call, while the
 * localization-key converter is the shared LocalizationKeyConverter.Instance and the row template
 * is the existing HistoryRowTemplate. The sort toggle template binds a Border's background, brush,
 * thickness and corner radius to the toggle's own properties, and centres a ContentPresenter bound
 * to the toggle's content, so styles set on the toggle restyle the border.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Data.Converters;
using SollaTro.App.Converters;
using SollaTro.App.Converters.Payment;

namespace SollaTro.App.Views.Main.Recharge;

/// <summary>The converters and templates HistoryRechargeView.Layout asks for, over the pieces HistoryRechargeView.HistoryRow and the converters hold.</summary>
public partial class HistoryRechargeView
{
    private static IMultiValueConverter CreateTransactionStatusToBrushConverter() => new TransactionStatusToBrushConverter();

    private static IMultiValueConverter CreateLocKey() => LocalizationKeyConverter.Instance;

    private static IMultiValueConverter CreatePaymentMethodToIconConverter() => new PaymentMethodToIconConverter();

    private IDataTemplate CreateHistoryRowTemplate() => HistoryRowTemplate;

    /// <summary>A sort toggle: its border (background, brush, corners from the style) around the centred arrow.</summary>
    private static FuncControlTemplate<ToggleButton> CreateSortToggleTemplate() => new((toggle, _) => new Border
    {
        [!Border.BackgroundProperty] = toggle[!TemplatedControl.BackgroundProperty],
        [!Border.BorderBrushProperty] = toggle[!TemplatedControl.BorderBrushProperty],
        [!Border.BorderThicknessProperty] = toggle[!TemplatedControl.BorderThicknessProperty],
        [!Border.CornerRadiusProperty] = toggle[!TemplatedControl.CornerRadiusProperty],
        Child = new ContentPresenter
        {
            [!ContentPresenter.ContentProperty] = toggle[!ContentControl.ContentProperty],
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        },
    });
}
