/*
 * Code-behind for the social ambassador dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Promotion.Dialogs;

public partial class SocialAmbassadorDialogView : UserControl
{
    public SocialAmbassadorDialogView()
    {
        InitializeComponent();
    }
}
