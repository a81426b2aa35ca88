/*
 * Code-behind for an Avalonia login control that maps Enter and Escape key presses to the view
 * model's login and cancel commands, running each only when its CanExecute allows it.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.ViewModels.Starter;

namespace SollaTro.App.Views.Starter;

public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // If the DataContext is not a LoginViewModel, every key is ignored.
        if (DataContext is not LoginViewModel vm)
            return;

        switch (e.Key)
        {
            case Key.Enter:
                if (vm.LoginCommand.CanExecute(null))
                    vm.LoginCommand.Execute(null);
                break;
            case Key.Escape:
                if (vm.CancelLoginCommand.CanExecute(null))
                    vm.CancelLoginCommand.Execute(null);
                break;
        }
    }
}
