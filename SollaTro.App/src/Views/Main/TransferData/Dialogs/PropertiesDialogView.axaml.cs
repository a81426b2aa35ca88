/*
 * Avalonia user control whose constructor loads its paired XAML layout at runtime through
 * AvaloniaXamlLoader.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.TransferData.Dialogs;

public partial class PropertiesDialogView : UserControl
{
    public PropertiesDialogView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
}
