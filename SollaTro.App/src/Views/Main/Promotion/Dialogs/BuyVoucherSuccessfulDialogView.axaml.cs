/*
 * Code-behind for the voucher purchase success dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Promotion.Dialogs;

public partial class BuyVoucherSuccessfulDialogView : UserControl
{
    public BuyVoucherSuccessfulDialogView()
    {
        InitializeComponent();
    }
}
