/*
 * Implements IDeveloperManager for developer API settings. Each method puts a new
 * CancellationTokenSource on the request, replacing any the caller set, and forwards the request
 * to a DeveloperService created in the constructor, returning that service's ExecutionResult
 * unchanged.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business;

public class DeveloperManager : IDeveloperManager
{
    private readonly IDeveloperService developerService;

    public DeveloperManager()
    {
        developerService = new DeveloperService();
    }

    public ExecutionResult EnableDeveloperApi(EnableApiTokenRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return developerService.EnableDeveloperApi(request);
    }

    /// <summary>
    /// Add and Remove take the same AddRemoveRestrictionsTokenRequest type; the service method
    /// called is the only difference between them.
    /// </summary>
    public ExecutionResult AddDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return developerService.AddDomainsIPAddressRestrictions(request);
    }

    public ExecutionResult RemoveDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return developerService.RemoveDomainsIPAddressRestrictions(request);
    }

    /// <summary>
    /// A null request throws at the assignment below, before the service is reached.
    /// </summary>
    public ExecutionResult GetDeveloperApiInfomations(GetDeveloperApiInfomationsTokenRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return developerService.GetDeveloperApiInfomations(request);
    }
}
