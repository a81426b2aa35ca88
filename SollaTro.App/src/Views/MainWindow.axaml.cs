/*
 * Mirrors the window's maximized state into the shell view model and closes light-dismissable
 * dialogs from the overlay.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.ViewModels;

namespace SollaTro.App.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        PropertyChanged += (_, e) =>
        {
            // A WindowState change made before DataContext becomes a ShellViewModel is ignored and
            // not replayed later.
            if (e.Property == WindowStateProperty && DataContext is ShellViewModel vm)
                vm.IsMaximized = WindowState == WindowState.Maximized;
        };
    }

    /// <summary>A press on the dim area itself (not the card) closes a light-dismiss dialog.</summary>
    private void DialogOverlay_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // A null CurrentDialog fails the property pattern, so nothing closes when no dialog is
        // open.
        if (ReferenceEquals(e.Source, sender) && DataContext is ShellViewModel { Dialogs.CurrentDialog.CanLightDismiss: true } vm)
            vm.Dialogs.CloseTopmost();
    }
}
