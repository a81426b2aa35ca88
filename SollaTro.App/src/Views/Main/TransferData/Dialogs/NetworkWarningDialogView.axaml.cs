/*
 * Code-behind for a user control whose layout is loaded from its XAML markup when it is
 * constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.TransferData.Dialogs;

public partial class NetworkWarningDialogView : UserControl
{
    public NetworkWarningDialogView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
