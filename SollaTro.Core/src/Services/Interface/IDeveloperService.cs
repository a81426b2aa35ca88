/*
 * Developer API settings: enabling the API, reading its information, and adding or removing domain
 * and IP restrictions. Add and remove share one AddRemoveRestrictionsTokenRequest type, so the
 * method called, not the payload, decides the direction.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;


namespace SollaTro.Core.Services.Interface;

public interface IDeveloperService
{
    ExecutionResult EnableDeveloperApi(EnableApiTokenRequest request);
    ExecutionResult AddDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request);
    ExecutionResult RemoveDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request);
    ExecutionResult GetDeveloperApiInfomations(GetDeveloperApiInfomationsTokenRequest request);
}
