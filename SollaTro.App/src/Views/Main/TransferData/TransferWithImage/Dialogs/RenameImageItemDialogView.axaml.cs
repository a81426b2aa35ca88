/*
 * Code-behind for a rename dialog that loads its XAML, attaches the shared confirm-choice hover
 * once loaded, and lets Enter confirm.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs;
using SollaTro.App.Views.DialogsCommon;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage.Dialogs;

public partial class RenameImageItemDialogView : UserControl
{
    public RenameImageItemDialogView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        ConfirmChoiceHover.Attach(this);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter || DataContext is not RenameImageItemDialogViewModel vm)
            return;

        // Checking CanExecute first means Enter does nothing while confirming is disabled.
        if (vm.ConfirmCommand.CanExecute(null))
            vm.ConfirmCommand.Execute(null);
    }

    private void OnNameBoxGotFocus(object? sender, FocusChangedEventArgs e)
    {
        // Selecting all on focus lets typing replace the current name.
        if (sender is TextBox textBox)
            textBox.SelectAll();
    }
}
