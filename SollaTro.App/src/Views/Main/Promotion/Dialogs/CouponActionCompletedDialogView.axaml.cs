/*
 * Code-behind for a dialog control that builds its visual content from XAML when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Promotion.Dialogs;

public partial class CouponActionCompletedDialogView : UserControl
{
    public CouponActionCompletedDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the matching XAML markup into this instance.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
