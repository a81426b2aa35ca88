/*
 * Backs one SSH tab for a machine by holding the machine record, its connection details and the
 * tab's selection, status and connection flags. User commands become events or dialogs. Disconnect
 * and Reconnect only raise CloseRequested and ReconnectRequested and leave the session work to
 * subscribers. The renewal and settings dialogs come from the service provider and are shown
 * through the dialog service, and the password copy goes through the clipboard service.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Dto.Content.Machine;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.Machine;

public sealed record SshConnectionInfo(string Host, int Port, string Username, string Password)
{
    /// <summary>
    /// Replaces the record's generated ToString, which would print every property including
    /// Password, with just user@host:port.
    /// </summary>
    public override string ToString() => $"{Username}@{Host}:{Port}";
}

public sealed partial class SshTabViewModel : ViewModelBase
{
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;

    [ObservableProperty]
    private MachineDto _machine;

    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private string _status = string.Empty;

    /// <summary>True while the tab's SSH session is connected (set by SshTabView).</summary>
    [ObservableProperty]
    private bool _isConnected;

    public SshTabViewModel(
        IDialogService dialogs,
        IServiceProvider services,
        MachineDto machine,
        SshConnectionInfo connection)
    {
        _dialogs = dialogs;
        _services = services;
        Machine = machine;
        MachineId = machine.Id;
        // A null name is stored as empty, so MachineName is never null.
        MachineName = machine.Name ?? string.Empty;
        Connection = connection;
    }

    public long MachineId { get; }
    public string MachineName { get; }
    public string Title => $"SSH {MachineName}";
    public SshConnectionInfo Connection { get; }

    public event EventHandler? CloseRequested;
    public event EventHandler? ReconnectRequested;

    [RelayCommand]
    private void Disconnect() => CloseRequested?.Invoke(this, EventArgs.Empty);

    [RelayCommand]
    private void Reconnect() => ReconnectRequested?.Invoke(this, EventArgs.Empty);

    [RelayCommand]
    private Task OpenRenewal()
    {
        RenewMachineDialogViewModel dialog = _services.GetRequiredService<RenewMachineDialogViewModel>();
        dialog.Initialize(Machine);
        // The dialog result is not inspected; the task is returned so the async command stays
        // running until the dialog closes.
        return _dialogs.ShowAsync<RenewMachineDialogResult>(dialog);
    }

    [RelayCommand]
    private async Task CopyUserPassword()
    {
        // Prefers the machine's stored password and falls back to the connection's when it is
        // null, empty or whitespace; if both are blank, nothing is copied or announced.
        string? value = !string.IsNullOrWhiteSpace(Machine.RemotePassword)
            ? Machine.RemotePassword
            : Connection.Password;

        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        await _services.GetRequiredService<IClipboardService>().SetTextAsync(value);
        Notify(LocalizationService.Instance["Machine.RemoteTab.CopyUserPasswordDone"], NotificationLevel.Info);
    }

    [RelayCommand]
    private Task OpenSettings()
    {
        // Unlike the renewal dialog, this one is built by SettingsDialogWarmup.Prepare instead of
        // being resolved and initialized here.
        SettingsMachineDialogViewModel dialog = _services
            .GetRequiredService<SettingsDialogWarmup>()
            .Prepare(Machine);

        return _dialogs.ShowAsync<SettingsMachineDialogResult>(dialog);
    }
}
