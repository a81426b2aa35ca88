using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace SollaTro.App.Views.Main.TransferData.Dialogs;

/// <summary>
/// Minimal single-line name dialog for New Folder.
/// Title with inline icon, name box, error line shown only when there is an error,
/// and a right-aligned Cancel/Confirm row with the shared hover mechanic
/// (see <see cref="SollaTro.App.Views.DialogsCommon.ConfirmChoiceHover"/>).
/// Enter confirms; the name box selects its whole text on focus.
/// </summary>
public partial class RenameItemDialogView : UserControl
{
    public RenameItemDialogView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        SollaTro.App.Views.DialogsCommon.ConfirmChoiceHover.Attach(this);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Wired on the whole control, so Enter bubbling up from the name box lands here; other
        // keys pass through.
        if (e.Key != Key.Enter) return;
        if (DataContext is not SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel vm) return;
        // Enter checks CanExecute because the button's IsBusy binding does not gate it.
        if (vm.ConfirmCommand.CanExecute(null)) vm.ConfirmCommand.Execute(null);
    }

    private void OnNameBoxGotFocus(object? sender, FocusChangedEventArgs e)
    {
        // Runs on every focus, so typing replaces the whole name.
        if (sender is TextBox tb) tb.SelectAll();
    }
}
