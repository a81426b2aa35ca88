/*
* SollaTro - GUI Application
*
* File: SyncStatusView.axaml.cs
* Page/View: SyncStatusView
*
* Description: Sync status indicator UserControl.
* Shows "Syncing" or "Synced" status with animated icon.
*/

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.TransferData;

/// <summary>
/// Compiled bindings expect a SyncStatusViewModel as DataContext.
/// </summary>
public partial class SyncStatusView : UserControl
{
    public SyncStatusView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the paired markup; skipping it leaves the control empty.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
