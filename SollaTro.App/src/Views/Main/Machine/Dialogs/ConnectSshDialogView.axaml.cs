/*
 * Avalonia user control whose constructor builds its visual tree by loading the matching XAML
 * markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ConnectSshDialogView : UserControl
{
    public ConnectSshDialogView()
    {
        // Child controls defined in the markup exist only after this load returns.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
