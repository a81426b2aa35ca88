using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.Views.Main.Recharge;

/// <summary>
/// Tab-strip host for the Topup screen: payment gateway and transaction history tabs.
/// </summary>
public partial class MenuRechargeView : UserControl
{
    public MenuRechargeView()
    {
        // Loads the tab strip; DataContext must be a MenuRechargeViewModel, not set here.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
