/*
 * Code-behind for a user control whose layout comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.DialogsCommon;

public partial class UpdatePopupView : UserControl
{
    public UpdatePopupView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads that markup; the XAML-defined child controls do not exist before this call.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
