/*
 * Code-behind for the welcome view; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class WelcomeView : UserControl
{
    public WelcomeView() => InitializeComponent();
}
