using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage
{
    /// <summary>
    /// Machine picker that lists ALL owned machines: turned-off Windows machines first,
    /// then the other Windows machines, then Ubuntu machines last.
    /// A machine is connectable only if it is OFF, has completed FIRST BOOT and runs Windows.
    /// </summary>
    public sealed partial class MachinePickerViewModel : ViewModelBase
    {
        private readonly IRentalManager _rentalManager;
        private readonly ISessionService _session;
        private readonly ILocalizationService _loc;

        private CancellationTokenSource _searchDebounceCts;
        private Task _loadInFlight;
        private int _loadGeneration;
        private static readonly TimeSpan SearchDebounce = TimeSpan.FromMilliseconds(500);

        [ObservableProperty]
        private bool _isEmptyList;

        [ObservableProperty]
        private int _validMachineCount;

        [ObservableProperty]
        private int _totalMachineCount;

        public string TitleText { get; }
        public string ValidMachineCountText => string.Format(_loc["TransferData.Image.MachinePicker.ValidMachineCountFormat"], ValidMachineCount);
        public string TotalMachineCountText => string.Format(_loc["TransferData.Image.MachinePicker.TotalMachineCountFormat"], TotalMachineCount);

        /// <summary>Raised when the user chooses a connectable machine to configure.</summary>
        public event Action<MachineDto> ConnectRequested;

        /// <summary>Clear every field of the Picker and cancel any in-flight load so the next sign-in
        /// can never reuse a previous user's machine list. Stale-response guarded against a late
        /// "list all machine" reply arriving after sign-out.</summary>
        public void ClearForSignOut()
        {
            // Bumping the generation makes any load already running see a mismatch after its await
            // and drop its result, its error notice and its IsBusy reset.
            _loadGeneration++;
            // Replaced with a new list rather than cleared, so a load that captured the previous
            // list still holds its own copy instead of one being reused for the next user.
            _machinesFull = new List<MachineDto>();
            Machines.Clear();
            KeywordSearch = string.Empty;
            IsEmptyList = true;
            ValidMachineCount = 0;
            TotalMachineCount = 0;
            IsBusy = false;
        }

        // === Full & UI lists (all machines, all OS, all statuses) ===
        private List<MachineDto> _machinesFull = new List<MachineDto>();

        public ObservableCollection<MachineDto> Machines { get; } = new ObservableCollection<MachineDto>();

        [ObservableProperty]
        private string _keywordSearch = string.Empty;

        public MachinePickerViewModel(IRentalManager rentalManager, ISessionService session, ILocalizationService loc)
        {
            _rentalManager = rentalManager;
            _session = session;
            _loc = loc;
            TitleText = string.Format(_loc["TransferData.Image.MachinePicker.TitleFormat"], _loc["TransferData.Drive.Machines"]);
        }

        /// <summary>
        /// A machine can be connected only if it is OFF, has completed FIRST BOOT and runs
        /// Windows.
        /// </summary>
        public static bool CanConnect(MachineDto machine) =>
            machine.OperatingSystem == OperatingSystem.WINDOWS && HasFirstBoot(machine) && IsOff(machine);

        public static bool HasFirstBoot(MachineDto machine)
        {
            var s = machine.Status;
            // Any status but CREATING counts as having finished first boot (001's MachineStatus has
            // no install-confirmation states).
            return s != MachineStatus.CREATING;
        }

        public static bool IsOff(MachineDto machine)
        {
            var s = machine.Status;
            // Both OFF and SAVED count as switched off.
            return s == MachineStatus.OFF || s == MachineStatus.SAVED;
        }

        /// <summary>Localization key explaining why a machine can't be connected, or null when it can.</summary>
        public static string InvalidReasonKey(MachineDto machine)
        {
            if (CanConnect(machine))
                return null;
            // Tests run in the same order as CanConnect, so a machine failing several rules
            // reports the OS reason first, then first boot, then power state.
            if (machine.OperatingSystem != OperatingSystem.WINDOWS)
                return "TransferData.Image.MachinePicker.UbuntuNotSupported";
            if (!HasFirstBoot(machine))
                return "TransferData.Image.MachinePicker.FirstBootRequired";
            return "TransferData.Image.MachinePicker.NotTurnedOff";
        }

        public Task LoadAsync()
        {
            // A second call while a load is running gets the same task back, so Refresh pressed
            // twice sends one request, not two.
            if (_loadInFlight is { IsCompleted: false })
                return _loadInFlight;
            _loadInFlight = LoadCoreAsync();
            return _loadInFlight;
        }

        private async Task LoadCoreAsync()
        {
            // Captured before the await; every later step compares it with the current generation
            // to tell whether sign-out happened meanwhile.
            var myGeneration = _loadGeneration;
            IsBusy = true;
            try
            {
                var request = new SollaTro.Core.Entity.Requests.MachineListViewRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    ServiceType = SollaTro.Core.Enums.Rental.ServiceType.ALL,
                    FilterBy = MachineListFilterBy.ALL,
                    OrderBy = "A.CREATED_AT",
                    DirectionSort = "DESC"
                };

                var result = await Task.Run(() => _rentalManager.MachineListView(request));
                var json = ExtractApiJson(result);
                // Checked before the null test so that a reply arriving after sign-out neither
                // fills the list nor shows a load error.
                if (myGeneration != _loadGeneration) return;
                if (json == null)
                {
                    Notify(_loc["TransferData.Image.MachinePicker.LoadError"], SollaTro.App.Messaging.NotificationLevel.Error);
                    return;
                }

                var response = JsonConvert.DeserializeObject<ListMachineResponse>(json);
                // A null response or null Data gives an empty list, and entries that Map turns
                // into null are dropped, so the counts below never include them.
                _machinesFull = response?.Data?.Select(MachineDto.Map).Where(m => m != null).ToList() ?? new List<MachineDto>();
                ApplyFilter();
            }
            catch (Exception)
            {
                if (myGeneration != _loadGeneration) return;
                Notify(_loc["TransferData.Image.MachinePicker.LoadError"], SollaTro.App.Messaging.NotificationLevel.Error);
            }
            finally
            {
                // Only the current generation may clear IsBusy; ClearForSignOut has already
                // cleared it, and a later load may have set it again.
                if (myGeneration == _loadGeneration) IsBusy = false;
            }
        }

        /// <summary>Apply the name search, then order: turned-off Windows → other Windows → Ubuntu.</summary>
        private void ApplyFilter()
        {
            IEnumerable<MachineDto> filtered = _machinesFull;
            if (!string.IsNullOrWhiteSpace(KeywordSearch))
            {
                // Matches the search text anywhere in the Id, Name or PackageName, ignoring case;
                // a null Name or PackageName counts as no match.
                filtered = filtered.Where(m =>
                    m.Id.ToString().Contains(KeywordSearch, StringComparison.OrdinalIgnoreCase) ||
                    (m.Name?.Contains(KeywordSearch, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (m.PackageName?.Contains(KeywordSearch, StringComparison.OrdinalIgnoreCase) ?? false));
            }

            var list = filtered.ToList();
            // A machine whose operating system is neither WINDOWS nor UBUNTU lands in neither
            // list, so it is never shown, although it still counts toward the total.
            var windows = list.Where(m => m.OperatingSystem == OperatingSystem.WINDOWS).ToList();
            // Ubuntu machines are not supported yet — listed after all Windows machines.
            var ubuntu = list.Where(m => m.OperatingSystem == OperatingSystem.UBUNTU).ToList();

            // Windows: turned off → not turned off; Ubuntu at the bottom.
            var osMachines = windows
                .Where(IsOff)
                .Concat(windows.Where(m => !IsOff(m)))
                .Concat(ubuntu);

            Machines.Clear();
            foreach (var m in osMachines)
                Machines.Add(m);

            IsEmptyList = Machines.Count == 0;
            // Both counts are taken from the full list, not the filtered one, so search text never
            // changes them. With 10 machines of which 3 are connectable, a search matching 2 still
            // shows 3 and 10.
            ValidMachineCount = _machinesFull.Count(CanConnect);
            TotalMachineCount = _machinesFull.Count;
        }

        [RelayCommand]
        private Task Refresh() => LoadAsync();

        partial void OnKeywordSearchChanged(string value)
        {
            // Cancels the previous pending delay, so only the last change within the debounce
            // window runs ApplyFilter.
            _searchDebounceCts?.Cancel();
            var cts = new CancellationTokenSource();
            _searchDebounceCts = cts;
            _ = DebouncedSearchAsync(cts.Token);
        }

        private async Task DebouncedSearchAsync(CancellationToken ct)
        {
            try
            {
                // Each keystroke restarts the 500 ms wait; the filter runs only after typing
                // pauses for that long.
                await Task.Delay(SearchDebounce, ct);
                ApplyFilter();
            }
            catch (OperationCanceledException)
            {
                // superseded
            }
        }

        partial void OnValidMachineCountChanged(int value) => OnPropertyChanged(nameof(ValidMachineCountText));
        partial void OnTotalMachineCountChanged(int value) => OnPropertyChanged(nameof(TotalMachineCountText));

        [RelayCommand]
        private void Connect(MachineDto machine)
        {
            // Checked again here because the command can be invoked for any listed machine,
            // including ones that are not connectable.
            if (!CanConnect(machine))
            {
                Notify(_loc["TransferData.Image.MachinePicker.CannotConnect"], SollaTro.App.Messaging.NotificationLevel.Error);
                return;
            }
            ConnectRequested?.Invoke(machine);
        }
    }
}
