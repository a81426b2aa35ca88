/*
 * Code-behind for the package status view; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class PackageStatusView : UserControl
{
    public PackageStatusView() => InitializeComponent();
}
