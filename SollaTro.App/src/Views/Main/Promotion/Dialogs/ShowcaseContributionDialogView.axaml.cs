/*
 * Code-behind for the showcase contribution dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Promotion.Dialogs;

public partial class ShowcaseContributionDialogView : UserControl
{
    public ShowcaseContributionDialogView()
    {
        InitializeComponent();
    }
}
