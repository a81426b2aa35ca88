/*
 * Collects one extra-service request and sends it. InitializeAsync must run first: it sets the
 * service type, the default licence and the machine list, then refreshes every binding. Most
 * visibility flags are computed from Type. Port text is cleaned by OpenPortInput; any edit clears
 * an earlier port check, which asks the server about each port on its own. Confirm fills only the
 * request fields the type uses and turns the answer into an ExtraServiceResult. It closes only on
 * success or on the no-recharge refusal; other outcomes raise an error notice and leave the popup
 * open.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Enums.Rental.ExtraService;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.ExtraService.Dialogs;

/// <summary>
/// The add-service popup: the fields of one extra service (storage, ports of a machine, software
/// licence, note), sent through IExtraServiceManager.CreateRequest. It closes with the server's
/// answer when the request is created or needs a first recharge; other refusals stay in the popup.
/// </summary>
public sealed partial class PopupAddExtraServiceViewModel(IExtraServiceManager extraServices, IRentalManager rentalManager,
    ISessionService session, ILocalizationService loc) : DialogViewModelBase<ExtraServiceResult?>
{
    /// <summary>
    /// Pairs the licence value sent to the server with the name shown in the picker.
    /// </summary>
    public sealed record SoftwareOption(LicenseType Type, string Name);

    [ObservableProperty] private ExtraServiceType _type;
    /// <summary>
    /// Both amounts start at 1, the same as the minimums the view offers.
    /// </summary>
    [ObservableProperty] private decimal? _storageAmount = 1;
    [ObservableProperty] private decimal? _duration = 1;
    [ObservableProperty] private MachineDto? _selectedMachine;
    [ObservableProperty] private bool _hasSingleMachine;
    [ObservableProperty] private string _ports = string.Empty;
    [ObservableProperty] private bool _isCheckingPorts;
    /// <summary>
    /// Null means no check since the last edit, true means every port is free and false means at
    /// least one is taken.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasPortCheckResult))] private bool? _portCheckResult;
    [ObservableProperty] private string? _portCheckMessage;
    [ObservableProperty] private SoftwareOption? _selectedSoftware;
    [ObservableProperty] private bool _useOctane;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(NoteCounter))] private string _note = string.Empty;
    /// <summary>
    /// CanConfirm is the inverse of this flag, so the confirm button stays disabled while a request
    /// is in flight.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanConfirm))] private bool _isSending;

    /// <summary>
    /// Every computed property here depends on Type, which is why InitializeAsync refreshes all
    /// bindings once Type is set.
    /// </summary>
    public string Title => loc[ServiceNameKey(Type)];
    public decimal MinimumStorage => 1;
    public decimal MinimumDuration => 1;
    public bool IsStorageVisible => Type is ExtraServiceType.EXPAND_IMAGE_THRESHOLD or ExtraServiceType.EXPAND_STORAGE_THRESHOLD;
    /// <summary>No request field holds a duration or a render engine apart from the licence, so these stay hidden.</summary>
    public bool IsDurationVisible => false;
    public bool IsRenderEngineVisible => false;
    public bool IsOpenPortVisible => Type == ExtraServiceType.OPEN_PORT;
    public bool IsSoftwareVisible => Type == ExtraServiceType.LICENSE;
    /// <summary>
    /// The machine picker only shows for open-port requests opened without a fixed machine.
    /// </summary>
    public bool CanSelectMachine => IsOpenPortVisible && !HasSingleMachine;
    public bool ShowPortWarning => IsOpenPortVisible;
    public bool HasPortCheckResult => PortCheckResult is not null;
    public string? SingleMachineCaption => SelectedMachine is { } machine ? $"{machine.Name} (#{machine.Id})" : null;
    /// <summary>
    /// Counts characters against a display limit of 1000; a 12-character note shows as "12/1000".
    /// </summary>
    public string NoteCounter => $"{Note.Length}/1000";
    public bool CanConfirm => !IsSending;
    public ObservableCollection<MachineDto> Machines { get; } = [];
    public IReadOnlyList<SoftwareOption> SoftwareOptions { get; } =
        [new(LicenseType.REDSHIFT, "Redshift"), new(LicenseType.OCTANE, "Octane")];

    /// <summary>The localization key of a service's name (the history's names).</summary>
    public static string ServiceNameKey(ExtraServiceType type) => type switch
    {
        ExtraServiceType.EXPAND_IMAGE_THRESHOLD => "ExtraService.History.NameExpandMachine",
        ExtraServiceType.EXPAND_STORAGE_THRESHOLD => "ExtraService.History.NameExpandStorage",
        ExtraServiceType.OPEN_PORT => "ExtraService.History.NameOpenPort",
        ExtraServiceType.NVLINK => "ExtraService.History.NameNvlink",
        ExtraServiceType.PARSEC => "ExtraService.History.NameParsec",
        ExtraServiceType.HARDWARE_CHANGE => "ExtraService.History.NameHardware",
        ExtraServiceType.LICENSE => "ExtraService.History.NameLicense",
        _ => "ExtraService.History.NameReport",
    };

    /// <summary>Shows the fields of <paramref name="type"/>; with a machine, for that machine alone, else the user's machines.</summary>
    public async Task InitializeAsync(ExtraServiceType type, MachineDto? machine = null)
    {
        // Type and machine are set before the bindings refresh below, so the first render already
        // shows the right fields.
        Type = type;
        // Redshift, the first option, is the default licence whenever the popup is initialized.
        SelectedSoftware = SoftwareOptions[0];
        HasSingleMachine = machine is not null;
        Machines.Clear();
        if (machine is not null)
        {
            Machines.Add(machine);
            SelectedMachine = machine;
        }
        else
        {
            var request = new MachineListViewRequest
            {
                AccessToken = session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                ServiceType = ServiceType.ALL,
                FilterBy = MachineListFilterBy.ALL,
                OrderBy = "A.CREATED_AT",
                DirectionSort = "DESC",
            };
            // Machines come newest first, with no service-type or status filter; an unreadable
            // answer leaves the list empty.
            var list = TryDeserialize<ListMachineResponse>(ExtractApiJson(await Task.Run(() => rentalManager.MachineListView(request))));
            foreach (var item in list?.Data ?? [])
                if (MachineDto.Map(item) is { } dto)
                    Machines.Add(dto);
            // With no machines SelectedMachine becomes null, so an open-port request would go out
            // without a machine id.
            SelectedMachine = Machines.FirstOrDefault();
        }
        // An empty property name tells bindings that every property may have changed.
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Any edit to the port text hides the previous check result, since that result was for
    /// different ports.
    /// </summary>
    partial void OnPortsChanged(string value) => PortCheckResult = null;

    /// <summary>Asks the server for each listed port whether it is free (extra-service/port-available).</summary>
    [RelayCommand]
    private async Task CheckPorts()
    {
        // For "80,,443,abc,70000" the cleaned list is "80,443,70000"; 70000 is out of range, so
        // only 80 and 443 are checked.
        var ports = OpenPortInput.Ports(Ports);
        if (ports.Count == 0) return;
        IsCheckingPorts = true;
        try
        {
            var taken = new List<int>();
            foreach (var port in ports)
            {
                // Each port gets its own request, so the taken ones can be named one by one.
                var request = new CheckPortRequest { AccessToken = session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build(), ListPort = [port] };
                // Anything other than a Data of 1, including an unreadable or missing answer,
                // counts that port as taken.
                if (TryDeserialize<BaseDataResponse<int>>(ExtractApiJson(await Task.Run(() => extraServices.ExtraServiceCheckPort(request))))?.Data != 1)
                    taken.Add(port);
            }
            // Taken ports are listed comma-separated in the localized message, for example "80,
            // 443".
            PortCheckMessage = taken.Count == 0 ? loc["ExtraService.PortsFree"] : string.Format(loc["ExtraService.PortsTaken"], string.Join(", ", taken));
            PortCheckResult = taken.Count == 0;
        }
        finally
        {
            IsCheckingPorts = false;
        }
    }

    [RelayCommand]
    private async Task Confirm()
    {
        IsSending = true;
        try
        {
            var request = new CommonCreateRequestRequest
            {
                AccessToken = session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                Type = Type,
                ImageThreshold = Type == ExtraServiceType.EXPAND_IMAGE_THRESHOLD ? (int)(StorageAmount ?? 0) : 0,
                StorageThreshold = Type == ExtraServiceType.EXPAND_STORAGE_THRESHOLD ? (int)(StorageAmount ?? 0) : 0,
                MachineId = IsStorageVisible ? null : SelectedMachine?.Id,
                ListPort = IsOpenPortVisible ? OpenPortInput.Ports(Ports) : [],
                LicenseType = IsSoftwareVisible && SelectedSoftware is { } software ? software.Type : default,
                Note = Note,
            };
            var json = ExtractApiJson(await Task.Run(() => extraServices.CreateRequest(request)));
            var answer = TryDeserialize<BaseResponse>(json);
            // -1 marks a missing answer or a failure that came without an error code; any other
            // code is cast straight to ExtraServiceResult.
            var result = answer is null ? (ExtraServiceResult)(-1)
                : answer.Result == Core.Common.ExecutionResult.Status.Success ? ExtraServiceResult.CREATE_REQUEST_SUCCESS
                : (ExtraServiceResult)(answer.ErrorCode == 0 ? -1 : answer.ErrorCode);
            switch (result)
            {
                case ExtraServiceResult.CREATE_REQUEST_SUCCESS:
                    Notify(loc["ExtraService.Result.Success"], NotificationLevel.Success);
                    Close(result);
                    break;
                // Closes without a notice and hands this result back to whoever opened the popup.
                case ExtraServiceResult.NOT_ALLOW_BECAUSE_NO_RECHARGE:
                    Close(result);
                    break;
                default:
                    Notify(loc[result switch
                    {
                        ExtraServiceResult.VALUE_ERROR => "ExtraService.Result.ValueError",
                        ExtraServiceResult.REQUEST_ALREADY_EXIST => "ExtraService.Result.Duplicate",
                        ExtraServiceResult.ONLY_ALLOW_PRIME_USER => "ExtraService.Result.PrimeOnly",
                        _ => json is null ? "Machine.Common.ServerUnreachable" : "ExtraService.Result.Failed",
                    }], NotificationLevel.Error);
                    break;
            }
        }
        finally
        {
            // Runs even when the request throws, so the confirm button does not stay disabled.
            IsSending = false;
        }
    }

    [RelayCommand]
    private void Close() => Close(null);
}
