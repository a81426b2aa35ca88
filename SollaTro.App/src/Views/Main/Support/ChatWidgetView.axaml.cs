using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Support;

/// <summary>The live-chat button over the main screen (shown only when a live-chat address is configured).</summary>
public partial class ChatWidgetView : UserControl
{
    public ChatWidgetView() => InitializeComponent();
}
