using Avalonia.Controls;

namespace SollaTro.App.Views.Main;

/// <summary>The shell header (bell and notifications popover, settings, sign-out); DataContext is MainHeaderViewModel.</summary>
public partial class MainHeaderView : UserControl
{
    public MainHeaderView()
    {
        InitializeComponent();
    }
}
