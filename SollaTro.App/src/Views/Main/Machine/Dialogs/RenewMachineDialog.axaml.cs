/*
 * Code-behind for the renew-machine dialog view that only loads its XAML markup when the view is
 * constructed.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Markup.Xaml;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.ViewModels.Main.Content.Packages;
using SollaTro.Core.Dto.Content.Common;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public sealed partial class RenewMachineDialog : BaseDialog
{
    public RenewMachineDialog()
    {
        // The markup must be loaded here, before any named element or binding in the view is used.
        this.InitializeComponent();
    }

    /// <summary>
    /// AvaloniaXamlLoader.Load fills this instance from its matching .axaml file.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
