/*
 * Hosts the main shell and lets a left-button press start a drag that moves the window containing
 * this view.
 */
using Avalonia.Input;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SollaTro.App.Views.Main;

public partial class MainShellView : UserControl
{
    public MainShellView()
    {
        InitializeComponent();
    }

    private void HeaderBar_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            return;

        // When the top level is not a Window, the press is ignored and nothing moves.
        if (TopLevel.GetTopLevel(this) is Window win)
            win.BeginMoveDrag(e);
    }

}
