/*
 * Code-behind for a user control whose content is loaded from its paired XAML markup at
 * construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace SollaTro.App.Views.Main.Settings;

public partial class UpdateSettingsView : UserControl
{
	public UpdateSettingsView()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Loads this control's XAML markup into the instance itself.
    /// </summary>
    private void InitializeComponent() {
        AvaloniaXamlLoader.Load(this);
    }
}
