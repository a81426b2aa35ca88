/*
 * Avalonia user control whose constructor loads its paired AXAML layout.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class MenuDashboardView : UserControl
{
    public MenuDashboardView()
    {
        // Without this call the control shows no content.
        InitializeComponent();
    }
}
