/*
 * Fixed-rental operations, each taking its own request type and returning ExecutionResult: create,
 * image creation, deactivation, renewal of the rental or of a single machine, and settings. The
 * interface itself enforces no order between these calls.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IFixedRentalService
{
    ExecutionResult FixedRentalCreate(FixedRentalCreateRequest request);
    ExecutionResult FixedRentalCreateImage(FixedRentalCreateImageRequest request);
    ExecutionResult FixedRentalDeactivate(FixedRentalDeactivateRequest request);
    ExecutionResult FixedRentalRenewalMachine(FixedRentalRenewalMachineRequest request);
    ExecutionResult FixedRentalRenewal(FixedRentalRenewalRequest request);
    ExecutionResult FixedRentalSettings(FixedRentalSettingsRequest request);
}
