/*
 * Code-behind for an alert dialog that focuses the OK button once it has loaded and lets Enter or
 * Escape run the view model's OK command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.ViewModels.DialogsCommon;

namespace SollaTro.App.Views.DialogsCommon;

public partial class AlertDialogView : UserControl
{
    public AlertDialogView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        OkButton?.Focus();
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (DataContext is not AlertDialogViewModel vm)
        {
            return;
        }

        if (e.Key is Key.Enter or Key.Escape)
        {
            // Marking the key handled stops it from reaching handlers further up the tree.
            e.Handled = true;
            vm.OkCommand.Execute(null);
        }
    }
}
