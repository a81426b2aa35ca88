/*
 * Code-behind for a user control whose constructor loads its layout from the matching XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Promotion.Dialogs;

public partial class BuyVoucherDialogView : UserControl
{
    public BuyVoucherDialogView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
