/*
 * Avalonia user control code-behind whose only work is loading its XAML layout when constructed.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage;

public partial class MachinePickerView : UserControl
{
    public MachinePickerView()
    {
        // Builds the XAML-declared controls; named parts stay unusable until this runs.
        InitializeComponent();
    }
}
