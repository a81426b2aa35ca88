/*
 * Edits a machine's name and its remote display choices, and saves the name through
 * IRentalManager.SettingsMachine. Initialize sets the machine, its detail view and the editable
 * name. It must run before Save, which returns early without a machine. Save checks the trimmed
 * name and sends it together with the machine's other settings, copied unchanged from its
 * MachineDto. On success it broadcasts MachineListChangedMessage and closes with Saved true; on
 * failure the dialog stays open.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>Saved tells the caller the machine's settings (its name) were sent.</summary>
public sealed record SettingsMachineDialogResult(bool Saved);

/// <summary>
/// Machine settings: the machine's name (sent to rental/settings) and the remote display options
/// shown beside it (standard or advanced mode).
/// </summary>
public sealed partial class SettingsMachineDialogViewModel : DialogViewModelBase<SettingsMachineDialogResult>
{
    /// <summary>
    /// Shown as the limit after the slash in MachineNameCounter.
    /// </summary>
    public const int MaxNameLength = 50;

    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;

    [ObservableProperty] private MachineDto? _machine;
    [ObservableProperty] private MachineDetailViewModel? _machineDetail;
    /// <summary>
    /// Every change also raises MachineNameCounter, so the character count follows the typing.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(MachineNameCounter))] private string _machineName = string.Empty;
    [ObservableProperty] private bool _isAutoConnect;
    [ObservableProperty] private bool _isFullScreen;
    [ObservableProperty] private bool _isAdvancedMode;
    /// <summary>
    /// Each display option holds one of the SettingOptions texts and starts at Auto.
    /// </summary>
    [ObservableProperty] private string _selectedDisplayScale = "Auto";
    [ObservableProperty] private string _selectedColorDepth = "Auto";
    [ObservableProperty] private string _selectedFrameRate = "Auto";

    public SettingsMachineDialogViewModel(IRentalManager rentalManager, ISessionService session, ILocalizationService loc)
    {
        _rentalManager = rentalManager;
        _session = session;
        _loc = loc;
    }

    public IReadOnlyList<string> SettingOptions { get; } = ["Auto", "Low", "Medium", "High"];

    /// <summary>
    /// For example, a 12-character name shows 12/50; a null name counts as 0.
    /// </summary>
    public string MachineNameCounter => $"{MachineName?.Length ?? 0}/{MaxNameLength}";

    /// <summary>The display options apply to remote desktop machines (Windows).</summary>
    public bool IsModeSectionVisible => Machine?.OperatingSystem == Core.Enums.Rental.OperatingSystem.WINDOWS;

    public void Initialize(MachineDto machine)
    {
        Machine = machine;
        MachineDetail = new MachineDetailViewModel(machine);
        MachineName = machine.Name ?? string.Empty;
        // IsModeSectionVisible is computed from Machine and nothing raises it automatically, so it
        // is raised here after Machine is set.
        OnPropertyChanged(nameof(IsModeSectionVisible));
    }

    [RelayCommand]
    private void SelectStandardMode() => IsAdvancedMode = false;

    [RelayCommand]
    private void SelectAdvancedMode() => IsAdvancedMode = true;

    [RelayCommand]
    private async Task Save()
    {
        if (Machine is null) return;
        // Spaces at either end are dropped before the check and before sending, so a name made
        // only of spaces is refused.
        var name = MachineName?.Trim() ?? string.Empty;
        if (name.Length == 0)
        {
            Notify(_loc["Machine.Settings.NameRequired"], NotificationLevel.Error);
            return;
        }

        IsBusy = true;
        try
        {
            // The internet cut-off, hardware fixation and drive letters are copied from the
            // current MachineDto as they are; only NewName comes from the form.
            var request = new SettingsMachineRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = Machine.Id,
                NewName = name,
                IsDisconnectedInternet = Machine.IsDisconnectedInternet,
                HardwareFixation = Machine.HardwareFixation,
                InputDriveLetter = Machine.InputDriveLetter,
                OutputDriveLetter = Machine.OutputDriveLetter,
                SoftwareDriveLetter = Machine.SoftwareDriveLetter,
            };
            var json = ExtractApiJson(await Task.Run(() => _rentalManager.SettingsMachine(request)));
            var response = TryDeserialize<BaseResponse>(json);
            // Anything other than a Success result, including no reply at all, counts as a failure
            // and keeps the dialog open for another try.
            if (response?.Result != Core.Common.ExecutionResult.Status.Success)
            {
                Notify(_loc["Machine.Settings.SaveFailed"], NotificationLevel.Error);
                return;
            }

            Notify(_loc["Machine.Settings.Saved"], NotificationLevel.Success);
            // Tells any listening machine lists that the machine changed, so they can show the new
            // name.
            WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
            Close(new SettingsMachineDialogResult(true));
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Closes with a null result rather than Saved false.
    /// </summary>
    [RelayCommand]
    private void Close() => Close(null!);
}
