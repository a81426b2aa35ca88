/*
 * Picks a region code and maps it to a server type. A true international flag forces "us", a
 * non-blank region passes through, and otherwise the result is "vn". Blank, "vn" and "vnm"
 * regions, in any case, count as domestic and map to SFTP; any other maps to AWS S3.
 */
using System;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Sync;

public static class TransferRegionPolicy
{
    public static string ResolveRegion(bool? international, string? region)
    {
        if (international == true)
        {
            return "us";
        }

        // A non-blank region is returned untrimmed, so " vn" is not treated as domestic later.
        if (!string.IsNullOrWhiteSpace(region))
        {
            return region;
        }

        return "vn";
    }

    public static bool IsDomestic(string? region)
    {
        if (string.IsNullOrWhiteSpace(region))
        {
            return true;
        }

        return region.Equals("vn", StringComparison.OrdinalIgnoreCase) ||
               region.Equals("vnm", StringComparison.OrdinalIgnoreCase);
    }

    public static EnumTranferServerType ToServerType(string? region)
    {
        return IsDomestic(region) ? EnumTranferServerType.SFTP : EnumTranferServerType.AWSS3;
    }
}
