/*
 * A ContentDialog whose layout lives entirely in markup, loaded by InitializeComponent in its
 * constructor.
 */
using Avalonia.Animation;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ConfirmFixedRentalDialog : ContentDialog
{
    public ConfirmFixedRentalDialog()
    {
        InitializeComponent();
    }
}
