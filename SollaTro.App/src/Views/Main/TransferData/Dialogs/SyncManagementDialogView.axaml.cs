/*
 * Dialog view whose visual tree is built entirely from its paired XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Sync;

namespace SollaTro.App.Views.Main.TransferData.Dialogs;

public partial class SyncManagementDialogView : UserControl
{
    public SyncManagementDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Populates this instance from its XAML markup.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
