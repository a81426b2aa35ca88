/*
 * Loads the layout and gives the content grid's fifth row to a controller that follows the view
 * model's IsTasksOpen flag, rebinding it whenever DataContext changes.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using SollaTro.App.ViewModels.Main.TransferData;
using Avalonia;
using System;
using Avalonia.Markup.Xaml;
namespace SollaTro.App.Views.Main.TransferData;

public partial class TransferDataView : UserControl
{
    private const double TaskPaneHeight = 250d;

    private TaskPaneRowController? _taskPaneRow;

    public TransferDataView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);

        var rootGrid = this.FindControl<Grid>("TransferDataContentGrid");
        if (rootGrid is not null)
        {
            _taskPaneRow = new TaskPaneRowController(
                rootGrid.RowDefinitions[4],
                TaskPaneHeight,
                nameof(TransferDataViewModel.IsTasksOpen),
                vm => vm is TransferDataViewModel transferDataViewModel && transferDataViewModel.IsTasksOpen);
        }
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Does nothing when the grid was not found at load.
        _taskPaneRow?.Bind(DataContext);
    }
}
