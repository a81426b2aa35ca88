/*
 * Code-behind for an Avalonia user control; it only loads its markup.
 */
using Avalonia.Controls;
using SollaTro.App.ViewModels.Main.TransferData;

namespace SollaTro.App.Views.Main.TransferData
{
    public partial class TasksView : UserControl
    {
        public TasksView()
        {
            // Builds the markup-defined children, which exist only after this call.
            this.InitializeComponent();
        }
    }
}
