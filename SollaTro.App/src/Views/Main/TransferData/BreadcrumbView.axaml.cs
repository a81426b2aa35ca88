/*
 * Code-behind for a user control whose layout is loaded from paired XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.TransferData;

public partial class BreadcrumbView : UserControl
{
    public BreadcrumbView()
    {
        // Builds the control's children from markup, so they exist once construction finishes.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
