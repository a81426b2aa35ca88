namespace SollaTro.Core.Enums.Rental;

/// <summary>
/// For 2 types of renting machine: hour and month
/// </summary>
public enum RentalType
{
    /// <summary>
    /// FLEXIBLE_RENTAL is zero, so a default RentalType is flexible.
    /// </summary>
    FLEXIBLE_RENTAL,
    FIXED_RENTAL
}
