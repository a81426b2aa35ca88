using System.Collections.ObjectModel;
using Newtonsoft.Json;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>The service packages on offer, loaded once when the dashboard is built.</summary>
public sealed class PackageStatusViewModel : ViewModelBase
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;

    public ObservableCollection<ServicePackageViewEntity> Packages { get; } = new();

    public PackageStatusViewModel(IRentalManager rentalManager, ISessionService session)
    {
        _rentalManager = rentalManager;
        _session = session;
        _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        var generation = _session.Generation;
        var request = new ServicePackageRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() };
        var result = await Task.Run(() => _rentalManager.ServicePackageView(request));
        if (!_session.IsCurrent(generation) || ExtractApiJson(result) is not { } json)
            return;
        Packages.Clear();
        foreach (var package in JsonConvert.DeserializeObject<GetListServicePackageViewResponse>(json)?.Data ?? [])
            if (!package.Deleted)
                Packages.Add(package);
    }
}
