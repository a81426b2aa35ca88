/*
 * Code-behind for a dialog: it loads its XAML, focuses the button named PrimaryButton once loaded,
 * and makes Enter run that button's command when the data context is a ThreeButtonDialogViewModel.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SollaTro.App.ViewModels.DialogsCommon;

namespace SollaTro.App.Views.DialogsCommon;

public partial class ThreeButtonDialogView : UserControl
{
    public ThreeButtonDialogView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // Focus on Primary button when loaded
        var primaryButton = this.FindControl<Button>("PrimaryButton");
        primaryButton?.Focus();
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var viewModel = DataContext as ThreeButtonDialogViewModel;
            // With any other or no data context, Enter stays unhandled and keeps bubbling.
            if (viewModel != null)
            {
                e.Handled = true;
                // Enter runs the primary action; marking it handled
                // keeps parent controls from reacting too.
                var primaryButton = this.FindControl<Button>("PrimaryButton");
                // Passes the button's own CommandParameter, as a click would.
                primaryButton?.Command?.Execute(primaryButton.CommandParameter);
            }
        }
    }
}
