/*
 * An Avalonia user control whose constructor loads its paired XAML markup into itself.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

#nullable enable
namespace SollaTro.App.Views.Main.Settings;

public partial class GeneralSettingsView : UserControl
{
  public GeneralSettingsView() => this.InitializeComponent();

  /// <summary>
  /// Builds this instance's content from its XAML; without this call, the control has no content.
  /// </summary>
  private void InitializeComponent() => AvaloniaXamlLoader.Load((object) this);
}
