/*
 * Code-behind for the forgot password view; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Starter;

public partial class ForgotPasswordView : UserControl
{
    public ForgotPasswordView()
    {
        InitializeComponent();
    }
}
