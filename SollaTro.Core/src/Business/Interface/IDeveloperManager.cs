/*
 * Contract for developer API settings: enabling the API, managing domain and IP restrictions, and
 * reading the current information.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IDeveloperManager
{
    ExecutionResult EnableDeveloperApi(EnableApiTokenRequest request);
    ExecutionResult AddDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request);
    /// <summary>
    /// Removal takes the same request type as the add call above it.
    /// </summary>
    ExecutionResult RemoveDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request);
    ExecutionResult GetDeveloperApiInfomations(GetDeveloperApiInfomationsTokenRequest request);
}
