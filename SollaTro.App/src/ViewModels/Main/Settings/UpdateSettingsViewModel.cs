/*
 * Shows the application's change log and lets the user check for an update. The constructor reads
 * the list from a JSON asset bundled with the app. Each time the tab is activated, a copy from the
 * update service replaces that list if the copy has entries. The check command asks the same
 * service for a newer version and either posts an up-to-date notice or opens an update popup.
 */
using System.IO;
using Avalonia.Platform;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Entity.Application;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace SollaTro.App.ViewModels.Main.Settings;

public sealed partial class UpdateSettingsViewModel : ViewModelBase, ITabLifecycle
{
    private readonly IAppUpdateService  _appUpdate;
    private readonly IDialogService     _dialogs;
    private readonly IServiceProvider   _services;

    [ObservableProperty] private IReadOnlyList<ChangeLogEntry> _changeLog;

    public UpdateSettingsViewModel(
        IAppUpdateService appUpdate,
        IDialogService    dialogs,
        IServiceProvider  services)
    {
        _appUpdate = appUpdate;
        _dialogs   = dialogs;
        _services  = services;
        // The list is filled synchronously, so the tab has content before any service call
        // finishes.
        _changeLog = LoadChangeLogFromAsset();
    }

    public void OnTabActivated()
    {
        // The task is discarded, so activation returns at once and the list changes whenever the
        // service answers.
        _ = RefreshChangeLogAsync();
    }

    public void OnTabDeactivated() { }

    private async Task RefreshChangeLogAsync()
    {
        IReadOnlyList<ChangeLogEntry> entries = await _appUpdate.GetChangeLogAsync();
        // A null or empty result keeps the current list, so an empty response does not wipe the
        // bundled change log.
        if (entries is { Count: > 0 })
            ChangeLog = entries;
    }

    private static IReadOnlyList<ChangeLogEntry> LoadChangeLogFromAsset()
    {
        try
        {
            Uri uri = new("avares://SollaTro/Assets/Settings/changelog.json");
            using Stream stream = AssetLoader.Open(uri);
            using StreamReader reader = new(stream);
            string json = reader.ReadToEnd();

            List<RawEntry>? raw = JsonConvert.DeserializeObject<List<RawEntry>>(json);
            // A JSON null gives a null raw list and so an empty result. DateTime.Parse uses the
            // current culture, and a single unparseable Released value sends control to the catch,
            // which drops every entry.
            return raw?.Select(e => new ChangeLogEntry(e.Title, DateTime.Parse(e.Released), e.Details)).ToList()
                   ?? [];
        }
        catch
        {
            // Any failure opening, reading or converting the asset yields an empty list instead of
            // an exception from the constructor.
            return Array.Empty<ChangeLogEntry>();
        }
    }

    /// <summary>Wire shape only — converted to <see cref="ChangeLogEntry"/> before leaving this class.</summary>
    private sealed class RawEntry
    {
        public string Title    { get; set; } = string.Empty;
        public string Released { get; set; } = string.Empty;
        public List<string> Details { get; set; } = new();
    }

    [RelayCommand]
    private async Task CheckForUpdates()
    {
        try
        {
            IsBusy = true;
            // A null result means no newer version is available.
            VersionInformation? update = await _appUpdate.CheckForUpdateAsync();

            if (update is null)
            {
                Notify(LocalizationService.Instance["Settings.Update.LatestVersion"], NotificationLevel.Info);
                return;
            }

            // The popup is resolved from the service provider and given the version before it is
            // shown as a dialog.
            UpdatePopupViewModel popup = _services.GetRequiredService<UpdatePopupViewModel>();
            popup.Initialize(update);
            await _dialogs.ShowAsync<bool>(popup);
        }
        finally
        {
            // This runs on every exit, including the early return and any exception, so the busy
            // flag is always cleared.
            IsBusy = false;
        }
    }
}
