/*
 * License kinds: REDSHIFT is 1 and OCTANE is 2, so 0 names nothing.
 */
namespace SollaTro.Core.Enums.Rental;
public enum LicenseType
{
    REDSHIFT = 1,
    OCTANE,
}
