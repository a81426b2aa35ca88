/*
 * Code-behind for an Avalonia user control whose constructor loads its XAML-defined layout into
 * the instance.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.ExtraService.Dialogs;

public partial class PopupIntroExtraServiceView : UserControl
{
    public PopupIntroExtraServiceView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
