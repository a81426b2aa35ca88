/*
 * Avalonia user control whose constructor only builds its layout, declared in markup, via
 * InitializeComponent.
 */
using Avalonia.Controls;
using SollaTro.App.ViewModels.Main.Api;

namespace SollaTro.App.Views.Main.Api;

public partial class MenuApiView : UserControl
{
    public MenuApiView()
    {
        InitializeComponent();
    }
}
