/*
 * Moves a control out of its parent panel into this window's Host panel, then puts it back into a
 * given panel through Return, which acts only on its first call.
 */
using System;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine;

public partial class WebRtcSurfaceWindow : Window
{
    private bool _returned;

    public WebRtcSurfaceWindow()
    {
        InitializeComponent();
    }

    public void Initialize(string title, bool fullscreen)
    {
        Title = title;
        if (!fullscreen)
            return;

        WindowState = WindowState.FullScreen;
        SystemDecorations = WindowDecorations.None;
    }

    public void Attach(Control control)
    {
        if (control.Parent is Panel panel)
            panel.Children.Remove(control);
        Host.Children.Add(control);
    }

    public void Return(Control control, Panel home)
    {
        // Any later call does nothing, even for another control.
        if (_returned)
            return;
        _returned = true;
        if (control.Parent is Panel panel)
            panel.Children.Remove(control);
        // Puts the control second in the panel, or first when the panel is empty: for 0 children
        // the index is 0, for 3 it is 1.
        var index = Math.Min(1, home.Children.Count);
        home.Children.Insert(index, control);
    }
}
