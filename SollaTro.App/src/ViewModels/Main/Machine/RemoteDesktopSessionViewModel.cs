/*
 * Keeps track of the RDP and SSH tabs open in one window and of the single tab being shown.
 * Connect and ConnectSsh create tabs, or reuse one that already exists for the machine, and
 * subscribe to each tab's CloseRequested event. RemoveTab and RemoveSshTab handle that event by
 * taking the tab out and choosing another tab to show. SetSelectedTab and SetSelectedSshTab share
 * the selection across both collections, so choosing a tab of one kind clears the other kind; when
 * neither is selected, the machine home view is shown. SyncMachines, ClearForSignOut and
 * DisconnectIfActive end sessions by running each tab's DisconnectCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Enums.Rental;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.Machine;

/// <summary>Owns the collection of open remote sessions in a single window.</summary>
public sealed partial class RemoteDesktopSessionViewModel : ViewModelBase
{
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;

    /// <summary>
    /// SetSelectedTab and SetSelectedSshTab keep at most one of this and SelectedSshTab non-null.
    /// The attributes raise change notifications for the derived flags whenever this changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHomeSelected))]
    [NotifyPropertyChangedFor(nameof(HasSelectedRdpTab))]
    private RemoteDesktopTabViewModel? _selectedTab;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHomeSelected))]
    [NotifyPropertyChangedFor(nameof(HasSelectedSshTab))]
    private SshTabViewModel? _selectedSshTab;

    /// <summary>
    /// Adding to or removing from Tabs does not raise a change for this, so Connect and RemoveTab
    /// raise it themselves.
    /// </summary>
    public bool IsSessionActive => Tabs.Count > 0;

    /// <summary>
    /// Like IsSessionActive, this is raised by hand in ConnectSsh and RemoveSshTab.
    /// </summary>
    public bool HasSshTabs => SshTabs.Count > 0;

    /// <summary>True when an RDP machine tab is active.</summary>
    public bool HasSelectedRdpTab => SelectedTab is not null;

    /// <summary>True when an SSH terminal tab is active.</summary>
    public bool HasSelectedSshTab => SelectedSshTab is not null;

    /// <summary>True when no tab is selected (show machine home).</summary>
    public bool IsHomeSelected => SelectedTab is null && SelectedSshTab is null;

    public ObservableCollection<RemoteDesktopTabViewModel> Tabs { get; } = new();

    public ObservableCollection<SshTabViewModel> SshTabs { get; } = new();

    public RemoteDesktopSessionViewModel(IDialogService dialogs, IServiceProvider services)
    {
        _dialogs = dialogs;
        _services = services;
    }

    public void Connect(MachineDto machine, RemoteDesktopConnectionInfo info)
    {
        // Single connection per machine: if a live tab already exists, just bring it
        // to the front instead of opening a duplicate.
        if (TryActivateExistingTab(machine.Id))
        {
            return;
        }

        // The handler is attached here and detached in RemoveTab, so the tab raising
        // CloseRequested is the only way it leaves Tabs.
        var tab = new RemoteDesktopTabViewModel(_dialogs, _services, machine, info);
        tab.CloseRequested += OnTabCloseRequested;
        Tabs.Add(tab);
        SetSelectedTab(tab);
        OnPropertyChanged(nameof(IsSessionActive));
    }

    /// <summary>
    /// Selects an existing connect tab for the given machine. Returns false when none exists.
    /// </summary>
    public bool TryActivateExistingTab(long machineId)
    {
        // Only the first match is taken, which is enough because Connect never adds a second tab
        // for the same machine id.
        var existing = Tabs.FirstOrDefault(t => t.MachineId == machineId);
        if (existing is null)
        {
            return false;
        }

        SetSelectedTab(existing);
        return true;
    }

    public void ConnectSsh(MachineDto machine, SshConnectionInfo info)
    {
        // Unlike RDP, an existing SSH tab is not only brought to the front but also reconnected if
        // its session is no longer connected.
        var existing = SshTabs.FirstOrDefault(t => t.MachineId == machine.Id);
        if (existing is not null)
        {
            SetSelectedSshTab(existing);
            // A tab whose session ended connects again.
            if (!existing.IsConnected)
                existing.ReconnectCommand.Execute(null);
            return;
        }

        var tab = new SshTabViewModel(_dialogs, _services, machine, info);
        tab.CloseRequested += OnSshTabCloseRequested;
        SshTabs.Add(tab);
        SetSelectedSshTab(tab);
        OnPropertyChanged(nameof(HasSshTabs));
    }

    /// <summary>
    /// Keeps open sessions aligned with server state after a machine list refresh:
    /// closes sessions that ended and updates open tabs with the latest machine snapshot.
    /// </summary>
    public void SyncMachines(IEnumerable<MachineDto> machines)
    {
        // The loop runs over a copy, so Tabs can change while it runs (for example if a disconnect
        // leads to a close) without breaking enumeration.
        foreach (var tab in Tabs.ToList())
        {
            // A tab whose machine is missing from the refreshed list is closed, because
            // ShouldCloseConnectSession treats null as ended. For example, with machines {1, 2}
            // and tabs for 2 and 3, tab 3 is disconnected and tab 2 gets the new snapshot.
            var machine = machines.FirstOrDefault(m => m.Id == tab.MachineId);
            if (ShouldCloseConnectSession(machine))
            {
                tab.DisconnectCommand.Execute(null);
                continue;
            }

            // The machine is assigned only when the snapshot is a different instance, so the same
            // object is not set again.
            if (machine is not null && !ReferenceEquals(tab.Machine, machine))
            {
                tab.Machine = machine;
            }
        }

        foreach (var tab in SshTabs.ToList())
        {
            var machine = machines.FirstOrDefault(m => m.Id == tab.MachineId);
            if (ShouldCloseConnectSession(machine))
            {
                tab.DisconnectCommand.Execute(null);
                continue;
            }

            if (machine is not null && !ReferenceEquals(tab.Machine, machine))
            {
                tab.Machine = machine;
            }
        }
    }

    /// <summary>
    /// True when the rental session has ended.
    /// </summary>
    public static bool IsSessionClosed(MachineStatus status) =>
        status is 0
            or MachineStatus.OFF
            or MachineStatus.SAVED
            or MachineStatus.OFF_FOR_CLONE;

    /// <summary>
    /// A session is closed when the machine is absent, is in a closed status, is shutting down, or
    /// has a pending shutdown command.
    /// </summary>
    public static bool ShouldCloseConnectSession(MachineDto? machine) =>
        machine is null
        || IsSessionClosed(machine.Status)
        || machine.IsShuttingDown
        || machine.HaveCommandShutdown;

    /// <summary>Closes every open remote session tab (RDP and SSH) when the user signs out.</summary>
    public void ClearForSignOut()
    {
        // Copies are iterated so tabs can be removed from the collections while the loop runs.
        foreach (var tab in Tabs.ToList())
        {
            tab.DisconnectCommand.Execute(null);
        }

        foreach (var tab in SshTabs.ToList())
        {
            tab.DisconnectCommand.Execute(null);
        }
    }

    /// <summary>Disconnects any active session(s) for the given machine id.</summary>
    public void DisconnectIfActive(long machineId)
    {
        // A single RDP match is enough here, while SSH tabs are matched with Where, so every SSH
        // tab for the id is disconnected.
        var tab = Tabs.FirstOrDefault(t => t.MachineId == machineId);
        tab?.DisconnectCommand.Execute(null);

        foreach (var sshTab in SshTabs.Where(t => t.MachineId == machineId).ToList())
        {
            sshTab.DisconnectCommand.Execute(null);
        }
    }

    /// <summary>
    /// The toolkit generates SelectTabCommand from this method for the view to bind to; the same
    /// holds for the two commands below.
    /// </summary>
    [RelayCommand]
    private void SelectTab(RemoteDesktopTabViewModel tab)
    {
        SetSelectedTab(tab);
    }

    [RelayCommand]
    private void SelectSshTab(SshTabViewModel tab)
    {
        SetSelectedSshTab(tab);
    }

    [RelayCommand]
    private void SelectHome()
    {
        // Passing null clears both selections, which makes IsHomeSelected true.
        SetSelectedTab(null);
    }

    private void OnTabCloseRequested(object? sender, EventArgs e)
    {
        // The type check ignores senders that are not RDP tabs.
        if (sender is RemoteDesktopTabViewModel tab)
        {
            RemoveTab(tab);
        }
    }

    private void OnSshTabCloseRequested(object? sender, EventArgs e)
    {
        if (sender is SshTabViewModel tab)
        {
            RemoveSshTab(tab);
        }
    }

    private void RemoveTab(RemoteDesktopTabViewModel tab)
    {
        tab.CloseRequested -= OnTabCloseRequested;
        // The tab is removed before a new one is picked, so FirstOrDefault cannot choose the
        // closing tab. If no RDP tab remains, it returns null and the view goes home.
        Tabs.Remove(tab);

        if (SelectedTab == tab)
        {
            SetSelectedTab(Tabs.FirstOrDefault());
        }

        OnPropertyChanged(nameof(IsSessionActive));
    }

    private void RemoveSshTab(SshTabViewModel tab)
    {
        tab.CloseRequested -= OnSshTabCloseRequested;
        SshTabs.Remove(tab);

        if (SelectedSshTab == tab)
        {
            // The fallback is the first remaining SSH tab, or none.
            SetSelectedSshTab(SshTabs.FirstOrDefault());
        }

        OnPropertyChanged(nameof(HasSshTabs));
    }

    private void SetSelectedTab(RemoteDesktopTabViewModel? tab)
    {
        // The flags are cleared on every tab in both collections, so only the newly chosen tab is
        // marked as selected.
        foreach (var item in Tabs)
        {
            item.IsSelected = false;
        }

        foreach (var item in SshTabs)
        {
            item.IsSelected = false;
        }

        if (tab is not null)
        {
            SelectedTab = tab;
            tab.IsSelected = true;
            SelectedSshTab = null;
            return;
        }

        // Null clears both selections, giving the home view.
        SelectedTab = null;
        SelectedSshTab = null;
    }

    private void SetSelectedSshTab(SshTabViewModel? tab)
    {
        foreach (var item in Tabs)
        {
            item.IsSelected = false;
        }

        foreach (var item in SshTabs)
        {
            item.IsSelected = false;
        }

        if (tab is not null)
        {
            SelectedSshTab = tab;
            tab.IsSelected = true;
            SelectedTab = null;
            return;
        }

        // Unlike SetSelectedTab, a null here leaves SelectedTab as it is.
        SelectedSshTab = null;
    }
}
