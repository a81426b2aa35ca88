/*
 * Shows the service packages and leads from one of them into machine creation. The packages are
 * fetched once, from the constructor, on a worker thread, and any marked deleted are left out.
 * Choosing a package opens the detail popup over a copy of the list. If the popup returns a
 * package to deploy, the machines tab is shown and the create-machine details dialog opens for it.
 * If that dialog asks to go back, the machine section's add command runs.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.Dashboard.Popups;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>
/// The service packages on offer, loaded once when the dashboard is built; a package opens its detail
/// popup, whose deploy opens the create-machine flow for it.
/// </summary>
public sealed partial class PackageStatusViewModel : ViewModelBase
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly IServiceProvider _services;

    public ObservableCollection<ServicePackageViewEntity> Packages { get; } = new();

    public PackageStatusViewModel(IRentalManager rentalManager, ISessionService session, IServiceProvider services)
    {
        _rentalManager = rentalManager;
        _session = session;
        _services = services;
        // Not awaited, so construction returns at once and the list fills when the answer arrives.
        _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        var generation = _session.Generation;
        var request = new ServicePackageRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() };
        var result = await Task.Run(() => _rentalManager.ServicePackageView(request));
        // A stale session or an unreadable answer leaves the collection as it was, including empty
        // on first load.
        if (!_session.IsCurrent(generation) || ExtractApiJson(result) is not { } json)
            return;
        Packages.Clear();
        // A null Data list adds nothing; the earlier Clear has still emptied the collection.
        foreach (var package in JsonConvert.DeserializeObject<GetListServicePackageViewResponse>(json)?.Data ?? [])
            if (!package.Deleted)
                Packages.Add(package);
    }

    [RelayCommand]
    private async Task ShowDetail(ServicePackageViewEntity package)
    {
        var dialogs = _services.GetRequiredService<IDialogService>();
        // The popup gets a snapshot of the list plus the chosen position, so its previous and next
        // buttons move through the packages shown here.
        if (await dialogs.ShowAsync(new PopupDetailPackageViewModel(Packages.ToList(), Packages.IndexOf(package))) is not { } deploy)
            return;
        // The tab switches before the details dialog opens, so the machine section is visible
        // behind it.
        _services.GetRequiredService<IMainNavigator>().ShowTab("machines");
        var details = _services.GetRequiredService<CreateMachineDetailsDialogViewModel>();
        details.Initialize(deploy);
        // Only a result with Back set continues into the add flow; null or any other result ends
        // here.
        if (await dialogs.ShowAsync(details) is { Back: true })
            await _services.GetRequiredService<MachineViewModel>().AddCommand.ExecuteAsync(null);
    }
}
