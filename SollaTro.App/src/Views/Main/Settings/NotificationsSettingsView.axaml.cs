/*
 * Code-behind that loads the notification settings XAML through AvaloniaXamlLoader when the view
 * is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Settings;

public partial class NotificationsSettingsView : UserControl
{
    public NotificationsSettingsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
