/*
 * Code-behind for the channel dashboard view; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class TalbeMexChannelDashboardView : UserControl
{
    public TalbeMexChannelDashboardView() => InitializeComponent();
}
