namespace SollaTro.Core.Enums.Rental;

/// <summary>
/// Retrieving machines can be filtered by its status
/// </summary>
public enum MachineListFilterBy
{
    /// <summary>
    /// ALL is 1, so a zero value matches no member.
    /// </summary>
    ALL = 1,
    FIXED_RENTAL,
    NOT_FIXED_RENTAL
}
