/*
 * Code-behind for the reset-machine dialog view, which only loads its XAML layout in the
 * constructor.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.ViewModels.Main.Content.Packages;
using SollaTro.Core.Dto.Content.Common;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public sealed partial class ResetMachineDialog : BaseDialog
{
    public ResetMachineDialog()
    {
        // Loading must happen here so the view's elements exist once construction ends.
        this.InitializeComponent();
    }

    /// <summary>
    /// AvaloniaXamlLoader builds the view tree from the matching .axaml file.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
