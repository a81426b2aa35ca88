using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.TransferData;

public partial class StatusBarView: global::Avalonia.Controls.UserControl
{
    public StatusBarView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
#if !DEBUG
        => AvaloniaXamlLoader.Load(this);
#else
    {
        AvaloniaXamlLoader.Load(this);
    }
#endif
}
