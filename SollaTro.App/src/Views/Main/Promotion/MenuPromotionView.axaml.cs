/*
 * Avalonia user control whose constructor loads its paired XAML markup.
 */
namespace SollaTro.App.Views.Main.Promotion;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;


public partial class MenuPromotionView : UserControl
{
    public MenuPromotionView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Builds this control's content from its XAML at runtime.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
