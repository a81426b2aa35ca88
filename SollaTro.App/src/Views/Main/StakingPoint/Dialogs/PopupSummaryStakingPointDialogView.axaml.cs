/*
 * Avalonia user control code-behind whose constructor builds its visual content from the
 * associated XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.StakingPoint.Dialogs;

public partial class PopupSummaryStakingPointDialogView : UserControl {
    public PopupSummaryStakingPointDialogView() => InitializeComponent();

    /// <summary>
    /// Without this load, the control would have no content defined in its markup.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
}
