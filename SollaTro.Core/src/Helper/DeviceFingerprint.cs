/*
 * Derives a device identifier by hashing the machine name together with one network adapter's
 * hardware address; any failure yields an empty string.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace SollaTro.Core.Helper;

public static class DeviceFingerprint
{
    public static string Generate()
    {
        try
        {
            // Loopback adapters are skipped and adapters that are up sort first, so an active
            // adapter's MAC is preferred; with no usable address only the machine name and the
            // separator are hashed.
            var networkFingerprint = NetworkInterface.GetAllNetworkInterfaces()
                                              .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                                              .OrderByDescending(nic => nic.OperationalStatus == OperationalStatus.Up)
                                              .Select(nic => nic.GetPhysicalAddress().ToString())
                                              .FirstOrDefault(address => !string.IsNullOrEmpty(address))
                                          ?? string.Empty;

            return Hash($"{System.Environment.MachineName}|{networkFingerprint}");
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    private static string Hash(string input)
    {
        var hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
        // Each byte becomes two lowercase hex digits, giving 32 characters.
        var builder = new StringBuilder(hashBytes.Length * 2);
        foreach (var value in hashBytes)
            builder.Append(value.ToString("x2"));
        return builder.ToString();
    }
}
