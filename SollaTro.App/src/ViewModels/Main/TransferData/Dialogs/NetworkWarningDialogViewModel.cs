/*
 * Supplies the text and actions for a dialog that warns about a network error. The constructor
 * formats the localized firewall hint and the host and port labels once, so they do not follow
 * later language changes. CopyHost and CopyPort put the raw host or port string on the clipboard
 * and then post a localized Info notification. Dismiss closes the dialog with true.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Constants.Requests;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

/// <summary>
/// Warning dialog for Network Errors: shows host/port with copy buttons and a firewall hint.
/// </summary>
public sealed partial class NetworkWarningDialogViewModel : DialogViewModelBase<bool>
{
    private readonly IClipboardService _clipboard;
    private readonly ILocalizationService _loc;

    public static readonly string Host = talbeMexHost.Sftp;
    /// <summary>
    /// Invariant culture keeps the port text independent of the user's culture settings.
    /// </summary>
    public static readonly string Port = talbeMexHost.Sftp_port.ToString(CultureInfo.InvariantCulture);

    public string FirewallInstructionText { get; }
    public string HostLabel { get; }
    public string PortLabel { get; }

    public NetworkWarningDialogViewModel(IClipboardService clipboard, ILocalizationService loc)
    {
        _clipboard = clipboard;
        _loc = loc;

        // The firewall format receives the localized name of the transfer menu item as its
        // placeholder value.
        FirewallInstructionText = string.Format(_loc["TransferData.Dialogs.NetworkWarning.FirewallInstructionFormat"], _loc["Menu.Item.TransferData"]);
        HostLabel = string.Format(_loc["TransferData.Dialogs.NetworkWarning.HostLabelFormat"], Host);
        PortLabel = string.Format(_loc["TransferData.Dialogs.NetworkWarning.PortLabelFormat"], Port);
    }

    [RelayCommand]
    private async Task CopyHost()
    {
        await _clipboard.SetTextAsync(Host);
        // The notification is posted only after the clipboard write has completed; if SetTextAsync
        // throws, no notification is shown.
        Notify(_loc["TransferData.Common.Copied"], NotificationLevel.Info);
    }

    [RelayCommand]
    private async Task CopyPort()
    {
        await _clipboard.SetTextAsync(Port);
        Notify(_loc["TransferData.Common.Copied"], NotificationLevel.Info);
    }

    [RelayCommand]
    private void Dismiss() => Close(true);
}
