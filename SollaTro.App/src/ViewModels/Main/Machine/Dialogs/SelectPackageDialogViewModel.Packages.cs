/*
 * Fetches the service packages through IRentalManager.ServicePackageView and keeps them in _all.
 * Packages shows only those that pass the current GPU-count and model filters. The constructor
 * starts the load without awaiting it, so the dialog can appear while IsLoading is true. The mode
 * and model commands change a flag and rebuild Packages from _all without another server call.
 * Select closes with the clicked package or the one already chosen.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>The package the user picked; the create dialog continues with it.</summary>
public sealed record SelectPackageDialogResult(ServicePackageViewEntity Package);

/// <summary>
/// First step of creating a machine: the service packages from rental/packages, filtered by GPU
/// count (single/multiple) and model (4090/5090) through SelectPackageFilters.
/// </summary>
public sealed partial class SelectPackageDialogViewModel : DialogViewModelBase<SelectPackageDialogResult>
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;
    /// <summary>
    /// The full, unfiltered list from the last successful load; every filter pass starts from it.
    /// </summary>
    private List<ServicePackageViewEntity> _all = [];

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isSingleMode = true;
    [ObservableProperty] private bool _is5090;
    [ObservableProperty] private ServicePackageViewEntity? _selectedPackage;

    public SelectPackageDialogViewModel(IRentalManager rentalManager, ISessionService session, ILocalizationService loc)
    {
        _rentalManager = rentalManager;
        _session = session;
        _loc = loc;
        // Loading starts as soon as the view model is built; the returned task is not awaited.
        _ = LoadAsync();
    }

    public ObservableCollection<ServicePackageViewEntity> Packages { get; } = [];

    public async Task LoadAsync()
    {
        IsLoading = true;
        try
        {
            var request = new ServicePackageRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
            };
            var json = ExtractApiJson(await Task.Run(() => _rentalManager.ServicePackageView(request)));
            var response = TryDeserialize<GetListServicePackageViewResponse>(json);
            // A missing reply or null Data keeps the previous list and shows a load error instead.
            if (response?.Data is null)
            {
                Notify(_loc["Machine.SelectPackage.LoadFailed"], Messaging.NotificationLevel.Error);
                return;
            }
            _all = response.Data;
            ApplyFilter();
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void ApplyFilter()
    {
        Packages.Clear();
        // The GPU-count filter is always applied; the model filter is passed as null unless 5090
        // is on.
        var filtered = SelectPackageFilters.Apply(_all,
            IsSingleMode ? SelectPackageFilters.GpuSingle : SelectPackageFilters.GpuMultiple,
            Is5090 ? SelectPackageFilters.Model5090 : null);
        foreach (var package in filtered)
            Packages.Add(package);
    }

    [RelayCommand]
    private void UpdateMode(object? single)
    {
        // Any parameter other than the GpuMultiple string, including null or a non-string, selects
        // single mode.
        IsSingleMode = single as string != SelectPackageFilters.GpuMultiple;
        ApplyFilter();
    }

    [RelayCommand]
    private void Update5090(object? on)
    {
        // Only the exact Model5090 string turns the model filter on; any other value turns it off.
        Is5090 = on as string == SelectPackageFilters.Model5090;
        ApplyFilter();
    }

    /// <summary>
    /// This only records the choice; the dialog stays open until Select runs.
    /// </summary>
    [RelayCommand]
    private void UpdateVolume(ServicePackageViewEntity? package) => SelectedPackage = package;

    [RelayCommand]
    private void Select(ServicePackageViewEntity? package)
    {
        // A package passed with the command wins over SelectedPackage; with neither, nothing
        // happens.
        if ((package ?? SelectedPackage) is { } chosen)
            Close(new SelectPackageDialogResult(chosen));
    }

    /// <summary>
    /// Closes with a null result, so no package is handed back.
    /// </summary>
    [RelayCommand]
    private void Cancel() => Close(null!);
}
