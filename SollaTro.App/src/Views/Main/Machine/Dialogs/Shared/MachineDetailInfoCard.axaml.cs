/*
 * Code-behind for a user control whose whole layout comes from its paired XAML.
 */
namespace SollaTro.App.Views.Main.Machine.Dialogs.Shared;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

public partial class MachineDetailInfoCard : UserControl
{
    public MachineDetailInfoCard()
    {
        // The markup must be loaded here, during construction, before anything uses the control.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
