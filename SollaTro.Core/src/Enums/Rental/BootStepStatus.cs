/*
 * Boot progress steps in order, from INITIALIZE 0 through FINISHING 3.
 */
namespace SollaTro.Core.Enums.Rental;

public enum BootStepStatus
{
    INITIALIZE = 0,
    OPTIMIZING,
    TRANSFERING,
    FINISHING
}
