/*
 * Avalonia user control with no logic of its own; constructing it only loads its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using SollaTro.App.ViewModels.Main.Recharge;
using System.ComponentModel.Design;

namespace SollaTro.App.Views.Main.Recharge;

public partial class CouponView : UserControl
{
    public CouponView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the control tree from the XAML paired with this class and applies it to this
    /// instance.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
