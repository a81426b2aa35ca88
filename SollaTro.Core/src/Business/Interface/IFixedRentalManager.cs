/*
 * Contract for fixed rentals: creating, deactivating, renewing a machine and changing settings.
 * Each call takes its own request type and returns an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IFixedRentalManager
{
    ExecutionResult FixedRentalCreate(FixedRentalCreateRequest request);
    ExecutionResult FixedRentalDeactivate(FixedRentalDeactivateRequest request);
    ExecutionResult FixedRentalRenewalMachine(FixedRentalRenewalMachineRequest request);
    ExecutionResult FixedRentalSettings(FixedRentalSettingsRequest request);
}
