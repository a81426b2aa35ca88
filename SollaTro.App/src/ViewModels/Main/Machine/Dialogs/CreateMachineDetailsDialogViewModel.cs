/*
 * Drives a dialog where the user picks an operating system and a master for a service package,
 * names the machine, and asks the server to create it. Initialize stores the package and starts
 * the OS load. Picking an OS triggers a master load, and picking a master fills the software text.
 * Each server call runs through Task.Run, passes through ExtractApiJson and is deserialized with
 * Json.NET. Confirm closes the dialog first and then creates the machine in the background behind
 * a loading overlay, sending a machine-list-changed message only on success.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaskCommonResponse = SollaTro.Core.Entity.Response.OperatingSystemViewResponse;
using MasterCommonResponse = SollaTro.Core.Entity.Response.MasterViewResponse;
using TaskCommonRequest = SollaTro.Core.Entity.Requests.OperatingSystemViewRequest;
using MasterCommonRequest = SollaTro.Core.Entity.Requests.MasterListViewRequest;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public sealed partial class CreateMachineDetailsDialogViewModel
    : DialogViewModelBase<CreateMachineDetailsDialogResult>
{
    private readonly IRentalManager _rentalManager;
    private readonly Services.Session.ISessionService _session;
    private readonly Services.LoadingOverlay.ILoadingOverlayService _loadingOverlay;
    private readonly Services.Localization.ILocalizationService _loc;

    [ObservableProperty]
    private ServicePackageViewEntity? _package;

    [ObservableProperty]
    private string _machineName = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private OperatingSystemEntity? _selectedOs;

    [ObservableProperty]
    private MasterEntity? _selectedMaster;

    [ObservableProperty]
    private string _includeSoftware = string.Empty;

    /// <summary>
    /// Each LoadMastersAsync call increments this and keeps its own copy. After the await, it
    /// applies results, the posted selection and the IsBusy reset only while the copies still
    /// match. For example, if the OS changes twice quickly, call 1 holds 1 and the field is already
    /// 2 when its reply arrives, so that reply is dropped.
    /// </summary>
    private int _mastersRequestVersion;

    /// <summary>
    /// These lists are cleared and refilled in place, never replaced, so bindings keep the same
    /// instances.
    /// </summary>
    public ObservableCollection<OperatingSystemEntity> OperatingSystems { get; } = [];
    public ObservableCollection<MasterEntity> Masters { get; } = [];

    public CreateMachineDetailsDialogViewModel(
        IRentalManager rentalManager,
        Services.Session.ISessionService session,
        Services.LoadingOverlay.ILoadingOverlayService loadingOverlay,
        Services.Localization.ILocalizationService loc)
    {
        _rentalManager = rentalManager;
        _session = session;
        _loadingOverlay = loadingOverlay;
        _loc = loc;
    }

    /// <summary>
    /// The OS load is started but not awaited, so this returns before the list arrives, with the
    /// name and any error already reset.
    /// </summary>
    public void Initialize(ServicePackageViewEntity package)
    {
        Package = package;
        MachineName = string.Empty;
        ErrorMessage = null;
        _ = LoadOperatingSystemsAsync();
    }

    /// <summary>
    /// Any edit to the name clears a shown validation error.
    /// </summary>
    partial void OnMachineNameChanged(string value) => ErrorMessage = null;

    private async Task LoadOperatingSystemsAsync()
    {
        // Without a package there is no id to send, so nothing loads and IsBusy stays untouched.
        if (Package is null) return;
        try
        {
            IsBusy = true;
            var request = new TaskCommonRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PackageId = Package.Id
            };
            // The manager call is synchronous, so Task.Run moves it off the calling thread.
            var result = await Task.Run(() => _rentalManager.OperatingSystemView(request));
            var json = ExtractApiJson(result);
            if (json is null)
            {
                Notify(_loc["Machine.CreateDetails.LoadOsError"], Messaging.NotificationLevel.Error);
                return;
            }
            var response = JsonConvert.DeserializeObject<TaskCommonResponse>(json);
            OperatingSystems.Clear();
            foreach (var os in response?.Data ?? [])
                OperatingSystems.Add(os);
            // Selecting the first OS fires OnSelectedOsChanged, which loads its masters. An empty
            // list gives null, and that reloads masters only if an OS was selected before.
            SelectedOs = OperatingSystems.FirstOrDefault();
        }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// Every change, including one to null, starts a new master load and so invalidates any load
    /// still in flight.
    /// </summary>
    partial void OnSelectedOsChanged(OperatingSystemEntity? value)
    {
        _ = LoadMastersAsync();
    }

    partial void OnSelectedMasterChanged(MasterEntity? value)
    {
        // A null master passes null details and so yields empty text.
        IncludeSoftware = FormatSoftwareDetails(value?.SoftwareDetails);
    }

    private async Task LoadMastersAsync()
    {
        // The version is bumped before the clearing steps, and those steps run even when the guard
        // below returns, so a null OS leaves an empty master list and no selection.
        var version = ++_mastersRequestVersion;
        Masters.Clear();
        SelectedMaster = null;
        IncludeSoftware = string.Empty;

        if (Package is null || SelectedOs is null) return;

        try
        {
            IsBusy = true;
            var request = new MasterCommonRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PackageId = Package.Id,
                OperatingSystem = SelectedOs.OsId,
                OsVersion = SelectedOs.OsVersion,
                OsBuild = SelectedOs.OsBuild
            };
            var result = await Task.Run(() => _rentalManager.MasterListView(request));
            // A newer load started during the await, so this reply is stale and is ignored.
            if (version != _mastersRequestVersion) return;

            var json = ExtractApiJson(result);
            if (json is null)
            {
                Notify(_loc["Machine.CreateDetails.LoadMastersError"], Messaging.NotificationLevel.Error);
                return;
            }

            var response = JsonConvert.DeserializeObject<MasterCommonResponse>(json);
            // Blank masters first, the rest after.
            foreach (var rental in (response?.Data ?? [])
                         .OrderByDescending(static m => m.IsBlank))
            {
                // OrderByDescending on a bool puts true first, and the sort is stable, so blank
                // masters keep server order ahead of the rest. Their names are replaced with
                // localized text.
                if (rental.IsBlank)
                    rental.Name = _loc["Machine.CreateDetails.NoPreInstalledSoftware"];
                Masters.Add(rental);
            }

            // Prefers a blank master, falls back to the first one, and gives null when the list is
            // empty.
            var chosen = Masters.FirstOrDefault(static m => m.IsBlank) ?? Masters.FirstOrDefault();
            SelectedMaster = chosen;
            if (chosen is not null)
            {
                // Post the same selection once more at idle priority.
                Dispatcher.UIThread.Post(
                    () =>
                    {
                        // The generated setter ignores an equal value, so this has an effect only
                        // if SelectedMaster changed after the first assignment. The version check
                        // stops it from overriding a newer load.
                        if (version == _mastersRequestVersion)
                            SelectedMaster = chosen;
                    },
                    DispatcherPriority.ApplicationIdle);
            }
        }
        finally
        {
            // Only the newest load clears IsBusy, so a stale load finishing cannot end the busy
            // state of a load still running.
            if (version == _mastersRequestVersion) IsBusy = false;
        }
    }

    /// <summary>
    /// Formats the master's SoftwareDetails JSON array into bullet lines,
    /// e.g. "• Houdini 20.5.584".
    /// </summary>
    private static string FormatSoftwareDetails(string? softwareDetailsJson)
    {
        if (string.IsNullOrWhiteSpace(softwareDetailsJson))
            return string.Empty;
        try
        {
            // A trace: [{"name":"A","version":"1"}] gives "• A 1". The same array wrapped in a
            // JSON string is parsed once more, but only one level of wrapping is removed.
            JToken token = JToken.Parse(softwareDetailsJson);
            // SoftwareDetails can be a JSON string that wraps the array, so unwrap once.
            if (token.Type == JTokenType.String)
                token = JToken.Parse(token.ToString());

            if (token is not JArray arr)
                return string.Empty;

            var lines = new List<string>();
            foreach (var item in arr.OfType<JObject>())
            {
                // Lowercase keys win over capitalized ones. An item with only a name yields "• A"
                // because Trim drops the trailing space, an item with neither key is skipped, and
                // non-object items are filtered out by OfType.
                var name = item.Value<string>("name") ?? item.Value<string>("Name") ?? string.Empty;
                var version = item.Value<string>("version") ?? item.Value<string>("Version") ?? string.Empty;
                var line = $"{name} {version}".Trim();
                if (line.Length > 0)
                    lines.Add("• " + line);
            }
            return string.Join("\n", lines);
        }
        catch (JsonException)
        {
            // Malformed JSON gives empty text instead of an exception. Json.NET's reader and
            // serialization exceptions derive from JsonException.
            return string.Empty;
        }
    }

    [RelayCommand]
    private void Confirm()
    {
        // Without a package or OS, confirming silently does nothing.
        if (Package is null || SelectedOs is null)
            return;
        // An Id of zero or less counts as no master, so the user sees an error and the dialog
        // stays open.
        if (SelectedMaster is null || SelectedMaster.Id <= 0)
        {
            ErrorMessage = _loc["Machine.CreateDetails.MasterRequired"];
            return;
        }

        // A blank name falls back to the default, and any other name is trimmed. The same value
        // goes into the request and both user messages.
        var machineName = string.IsNullOrWhiteSpace(MachineName) ? "My Workstation" : MachineName.Trim();
        var request = new Core.Entity.Requests.CreateImageRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            PackageId = Package.Id,
            OperatingSystem = SelectedOs.OsId,
            OsVersion = SelectedOs.OsVersion,
            OsBuild = SelectedOs.OsBuild,
            ImageName = machineName,
            MasterId = SelectedMaster.Id
        };

        // Close the dialog first, then create in the background.
        Close(new CreateMachineDetailsDialogResult(false, false));
        // The dialog is already closed at this point, so creation progress and errors reach the
        // user only through the overlay, notifications and message dialogs.
        _ = CreateInBackgroundAsync(request, machineName);
    }

    private async Task CreateInBackgroundAsync(
        Core.Entity.Requests.CreateImageRequest request,
        string machineName)
    {
        // The overlay is shown before the call and hidden in the finally block on every path,
        // including exceptions.
        _loadingOverlay.Show(string.Format(_loc["Machine.CreateDetails.CreatingFormat"], machineName));
        try
        {
            var result = await Task.Run(() => _rentalManager.CreateImage(request));
            var json = ExtractApiJson(result);
            if (json is null)
            {
                await NotifyDialog(_loc["Machine.Common.ServerUnreachable"], DialogsCommon.DialogIcon.Error);
                return;
            }
            var response = JsonConvert.DeserializeObject<Core.Entity.Response.BaseResponse>(json);
            // A null response counts as a failure as well.
            if (response?.Result != Core.Common.ExecutionResult.Status.Success)
            {
                await NotifyDialog(_loc["Machine.CreateDetails.CreateFailed"], DialogsCommon.DialogIcon.Error);
                return;
            }
            // ErrorCode 2 on an otherwise successful result is shown as the limit warning, and no
            // list-change message is sent.
            if (response.ErrorCode == 2)
            {
                await NotifyDialog(_loc["Machine.CreateDetails.LimitReached"], DialogsCommon.DialogIcon.Warning);
                return;
            }
            Notify(
                string.Format(_loc["Machine.CreateDetails.BeingCreatedFormat"], machineName),
                Messaging.NotificationLevel.Success);
            // Sent only on full success, so listeners reload the machine list only when creation
            // was accepted.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(
                new Messaging.MachineListChangedMessage());
        }
        finally
        {
            _loadingOverlay.Hide();
        }
    }

    [RelayCommand]
    private void Back() => Close(new CreateMachineDetailsDialogResult(false, Back: true));

    /// <summary>
    /// A null result means cancelled. Back returns a result with Back set instead.
    /// </summary>
    [RelayCommand]
    private void Cancel() => Close(null);
}
