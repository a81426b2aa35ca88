/*
 * Static factories supply this view with a new localized-format converter and an items-panel
 * template that wraps items in a horizontally centered panel.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using SollaTro.App.Converters;

namespace SollaTro.App.Views.Main.Recharge;

public partial class PaymentGatewayView : UserControl
{
    private static LocalizedFormatConverter CreateLocalizedFormatConverter()
    {
        return new LocalizedFormatConverter();
    }

    private static ITemplate<Panel?> CreateCenteredWrapItemsPanel()
    {
        // Each template build runs the lambda, so every items control gets its own WrapPanel.
        return new FuncTemplate<Panel?>(() => new WrapPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center
        });
    }
}
