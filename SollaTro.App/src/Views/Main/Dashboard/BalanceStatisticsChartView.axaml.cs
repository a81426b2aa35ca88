/*
 * Passes the chart area's new width to the bound balance statistics view model each time that area
 * is resized.
 */
using Avalonia.Controls;
using SollaTro.App.ViewModels.Main.Dashboard;

namespace SollaTro.App.Views.Main.Dashboard
{
    public partial class BalanceStatisticsChartView : UserControl
    {
        public BalanceStatisticsChartView()
            => InitializeComponent();

        private void OnChartAreaSizeChanged(object? sender, SizeChangedEventArgs e)
        {
            // Resize events are ignored while DataContext is null or another type; only the width
            // is passed.
            if (DataContext is BalanceStatisticsChartViewModel vm)
                vm.Resize(e.NewSize.Width);
        }
    }
}
