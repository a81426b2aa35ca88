/*
 * Operating system versions; WINDOWS_10 is 0, so it is the default.
 */
namespace SollaTro.Core.Enums.Rental;

public enum OperatingSystemVersion
{
    WINDOWS_10 = 0,
    WINDOWS_11,
    UBUNTU_22_04,
}
