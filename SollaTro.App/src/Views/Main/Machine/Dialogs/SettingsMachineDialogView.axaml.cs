/*
 * Avalonia user control whose constructor only loads the layout declared in its XAML file.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class SettingsMachineDialogView : UserControl
{
    public SettingsMachineDialogView()
    {
        InitializeComponent();
    }
}
