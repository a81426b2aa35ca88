/*
 * Avalonia user control whose constructor only calls InitializeComponent to set up its content.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Billing;

public partial class MenuBillingListView : UserControl
{
    public MenuBillingListView()
    {
        InitializeComponent();
    }
}
