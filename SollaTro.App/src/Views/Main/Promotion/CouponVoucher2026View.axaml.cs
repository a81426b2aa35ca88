/*
 * Avalonia user control code-behind that only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Promotion;

public partial class CouponVoucher2026View : UserControl
{

    public CouponVoucher2026View()
    {
        // Builds the controls declared in the paired markup.
        InitializeComponent();

    }
}
