/*
 * Rental periods; numeric order isn't duration order, for example DAY is 3.
 */
namespace SollaTro.Core.Enums.Rental;

public enum Period
{
    HOUR,
    WEEK,
    MONTH,
    DAY,
    SIX_HOUR,
    THREE_HOUR,
}
