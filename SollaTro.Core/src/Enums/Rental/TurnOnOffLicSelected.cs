/*
 * License selections; the combined choice is 5, not the bit sum 3.
 */
namespace SollaTro.Core.Enums.Rental;
public enum TurnOnOffLicSelected
{
    Cinema4D = 1,
    Redshift = 2,
    Cinema4D_Redshift = 5
}
