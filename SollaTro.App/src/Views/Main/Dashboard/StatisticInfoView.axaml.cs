/*
 * Code-behind for the statistic info view; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class StatisticInfoView : UserControl
{
    public StatisticInfoView() => InitializeComponent();
}
