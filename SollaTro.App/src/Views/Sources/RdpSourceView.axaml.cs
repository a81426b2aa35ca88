/*
 * Declares the RdpSourceView user control, whose constructor only calls InitializeComponent to
 * build its visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using TalbeMex.UI.ViewModels.Sources;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Notifications;
using SollaTro.App.Services.Source;
using SollaTro.Core.Entity.Sources;
using SollaTro.Rdp;
using SollaTro.Sync.Enums;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using Avalonia.Input;
using Avalonia.Platform;
using SkiaSharp;

namespace SollaTro.App.Views.Sources;

public partial class RdpSourceView : UserControl
{
    /// <summary>
    /// No other setup happens here, so any bindings depend on the DataContext the control receives.
    /// </summary>
    public RdpSourceView() => InitializeComponent();
}
