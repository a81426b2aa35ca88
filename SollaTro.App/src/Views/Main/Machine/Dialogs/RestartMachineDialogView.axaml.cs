/*
 * Defines a user control whose constructor loads its paired XAML markup, building its visual
 * content at runtime.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class RestartMachineDialogView : UserControl
{
    public RestartMachineDialogView()
    {
        // Controls declared in the markup exist only after this call returns.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
