/*
 * Avalonia user control code-behind whose constructor only loads the layout defined in its markup.
 */
using Avalonia.Controls;
using SollaTro.App.ViewModels.Main.Dashboard;
using SollaTro.App.Views.Main;

namespace SollaTro.App.Views.Main.Dashboard
{
    public partial class HistoryView : UserControl
    {
        public HistoryView()
        {
            // Without this call the paired XAML is never loaded, so the control stays empty.
            InitializeComponent();
        }
    }
}
