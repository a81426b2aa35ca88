/*
 * Operating system families: WINDOWS is 1 and UBUNTU is 2, so 0 is unnamed.
 */
namespace SollaTro.Core.Enums.Rental;

public enum OperatingSystem
{
    WINDOWS = 1,
    UBUNTU,
}
