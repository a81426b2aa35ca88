/*
 * Code-behind for the restart-machine dialog view that only loads its XAML when the view is
 * constructed.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SollaTro.Core.Dto.Content.Common;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public sealed partial class RestartMachineDialog : BaseDialog
{
    public RestartMachineDialog()
    {
        // Loads the layout before the view is used.
        this.InitializeComponent();
    }

    /// <summary>
    /// Fills this instance from its .axaml markup via AvaloniaXamlLoader.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
