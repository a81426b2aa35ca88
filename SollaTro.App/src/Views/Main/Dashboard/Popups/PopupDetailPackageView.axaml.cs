/*
 * Escape presses in this popup control run the bound view model's close command and stop there.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace SollaTro.App.Views.Main.Dashboard.Popups;

public partial class PopupDetailPackageView : UserControl
{
    public PopupDetailPackageView()
    {
        InitializeComponent();
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            if (DataContext is ViewModels.Main.Dashboard.Popups.PopupDetailPackageViewModel vm)
                vm.CloseCommand.Execute(null);
            // Escape is marked handled even when no matching view model is bound, so parent
            // handlers don't receive it.
            e.Handled = true;
        }
    }
}
