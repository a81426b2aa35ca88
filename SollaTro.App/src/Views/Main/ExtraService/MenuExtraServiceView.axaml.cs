/*
 * Code-behind for the extra service menu; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.ExtraService;

public partial class MenuExtraServiceView : UserControl
{
    public MenuExtraServiceView()
    {
        InitializeComponent();
    }
}
