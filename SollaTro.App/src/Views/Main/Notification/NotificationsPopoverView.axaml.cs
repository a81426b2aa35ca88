/*
 * Code-behind for a user control whose layout is loaded from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Notification;

public partial class NotificationsPopoverView : UserControl
{
    public NotificationsPopoverView()
    {
        // Builds the control tree from the markup before the constructor returns.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
