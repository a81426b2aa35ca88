/*
 * Code-behind for an Avalonia user control whose whole layout comes from its paired XAML markup,
 * loaded once at construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Documents;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Views.Main.Recharge;

public partial class AffiliateView : UserControl
{
    public AffiliateView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the markup into this instance; without this call the control would have no child
    /// content.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
