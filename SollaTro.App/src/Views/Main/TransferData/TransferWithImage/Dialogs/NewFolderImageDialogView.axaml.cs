/*
 * Code-behind for the new-folder image dialog: once loaded it attaches the shared confirm-choice
 * hover behaviour, and Enter triggers the view model's create command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs;
using SollaTro.App.Views.DialogsCommon;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage.Dialogs;

public partial class NewFolderImageDialogView : UserControl
{
    public NewFolderImageDialogView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        ConfirmChoiceHover.Attach(this);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        // Enter does nothing until a matching view model is bound.
        if (DataContext is not NewFolderImageDialogViewModel viewModel) return;
        // Checking CanExecute first keeps Enter from creating while the command is disabled.
        if (viewModel.CreateCommand.CanExecute(null)) viewModel.CreateCommand.Execute(null);
    }
}
