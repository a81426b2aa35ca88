/*
 * Fixed-rental outcomes; SUCCESS is 1, and the failures follow as 2 to 5.
 */
namespace SollaTro.Core.Enums.Rental.ExtraService;

public enum FixedRentalStatus
{
    SUCCESS = 1,
    BALANCE_NOT_ENOUGH,
    MACHINE_NOT_AVAILABLE,
    MACHINE_SHUDOWN_INPROGRESS,
    MACHINE_NOT_READY
}
