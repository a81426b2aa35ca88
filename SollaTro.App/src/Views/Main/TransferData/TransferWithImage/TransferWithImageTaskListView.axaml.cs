/*
 * Avalonia user control code-behind; constructing it loads its paired AXAML layout.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage;

public partial class TransferWithImageTaskListView : UserControl
{
    public TransferWithImageTaskListView()
    {
        InitializeComponent();
    }
}
