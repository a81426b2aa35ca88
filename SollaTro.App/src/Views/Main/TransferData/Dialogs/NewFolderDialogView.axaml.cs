/*
 * Code-behind for the new-folder dialog: on load it attaches ConfirmChoiceHover, and pressing
 * Enter runs the view model's create command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.App.Views.DialogsCommon;

namespace SollaTro.App.Views.Main.TransferData.Dialogs;

public partial class NewFolderDialogView : UserControl
{
    public NewFolderDialogView()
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
        if (e.Key != Key.Enter || DataContext is not NewFolderDialogViewModel vm)
            return;

        // Checking CanExecute first means Enter does nothing while the create command is disabled.
        if (vm.CreateCommand.CanExecute(null))
            vm.CreateCommand.Execute(null);
    }
}
