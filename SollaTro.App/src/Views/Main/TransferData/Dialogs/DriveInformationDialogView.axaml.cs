/*
 * Code-behind for an Avalonia user control; its layout comes from the matching XAML markup.
 */
using Avalonia.Controls;

#nullable disable

namespace SollaTro.App.Views.Main.TransferData.Dialogs
{
    public partial class DriveInformationDialogView : UserControl
    {
        public DriveInformationDialogView()
        {
            // Loads the XAML-defined content; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
