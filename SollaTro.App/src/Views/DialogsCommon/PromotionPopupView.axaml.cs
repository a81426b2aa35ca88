/*
 * Avalonia user control whose constructor loads its paired markup layout.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.DialogsCommon;

public partial class PromotionPopupView : UserControl
{
    public PromotionPopupView()
    {
        InitializeComponent();
    }
}
