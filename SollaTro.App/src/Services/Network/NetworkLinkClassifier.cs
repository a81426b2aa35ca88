using System.Net;
using System.Net.NetworkInformation;

namespace SollaTro.App.Services.Network;

/// <summary>
/// Platform the <see cref="NetworkLinkClassifier"/> decides for. The whole detection is based on
/// managed APIs (System.Net.NetworkInformation), so Windows and Linux are covered
/// from the same code — there is no platform-specific API that could fail outside Windows.
/// </summary>
public enum NetworkPlatform
{
    Windows,
    Unix,
    Unknown
}

/// <summary>
/// Decides whether the active connection is Ethernet, Wireless or Disconnected.
///
/// It reads only <c>NetworkInterface</c> values and contains no Windows, Linux or driver
/// specific calls. That is deliberate: the clasification has to hold on Windows and on Unix
/// alike, where the native wireless APIs split into two unrelated implementations.
/// </summary>
/// <remarks>
/// Detection:
///   1. Enumerate interfaces via NetworkInterface.GetAllNetworkInterfaces().
///   2. Skip interfaces that are down, have no default gateway, or are loopback, tunnel, VPN or virtual.
///   3. The first remaining non-wireless interface that qualifies as Ethernet returns Ethernet.
///   4. Otherwise, if a remaining interface is wireless, return Wireless.
///   5. If neither is found, report Disconnected.
/// </remarks>
public static class NetworkLinkClassifier
{
    // Result labels.
    public const string Ethernet = "Ethernet";
    public const string Wireless = "Wireless";
    public const string Disconnected = "Disconnected";

    // Virtual / non-physical adapter markers (name, description or type, any case).
    // Single list applied on every platform, together with VirtualNamePrefixes.
    private static readonly string[] VirtualMarkers =
    {
        "virtual", "hyper-v", "vethernet", "virtualbox", "vmware",
        // Virtual / non-physical adapters that are never the user's internet link.
        "bluetooth", "loopback", "pseudo", "miniport",
        // VPN / tunnel adapters.
        "fortinet", "vpn", "wsl", "docker", "wireguard", "tailscale",
        "nordlynx", "zerotier", "tap-windows", "tunnel"
    };

    /// <summary>Linux/macOS interface-name prefixes that mean a virtual or container tunnel.</summary>
    private static readonly string[] VirtualNamePrefixes =
    {
        "docker", "veth", "virbr", "br-", "tun", "tap", "wg", "awdl", "llw", "utun",
        "gif", "stf", "ipsec", "pktap", "vmnet", "vboxnet", "cni", "flannel", "cali",
        "tailscale", "zt", "bridge", "anpi"
    };

    /// <summary>
    /// Anything that is not Windows is treated as Unix; Unknown is never produced here.
    /// </summary>
    public static NetworkPlatform CurrentPlatform =>
        OperatingSystem.IsWindows() ? NetworkPlatform.Windows
        : NetworkPlatform.Unix;

    /// <summary>
    /// Classifies the interfaces this machine reports. This is the platform-independent
    /// entry point: System.Net.NetworkInformation returns the right adapters for the OS
    /// it runs on, so it needs no per-platform code and therefore no native dependency
    /// that could fail to load outside Windows.
    /// </summary>
    public static string Classify(IEnumerable<NetworkInterface> interfaces, bool forceOffline = false) =>
        Classify(interfaces.Select(ToLink), CurrentPlatform, forceOffline);

    /// <summary>
    /// The facts needed about an OS network interface.
    /// <para>
    /// Encapsulates whether it is up, its type, its name, a human-readable description and
    /// whether it owns a default gateway. This file contains no Windows, Linux or driver-specific
    /// calls — that is intentional, because on Windows and Unix the wireless APIs split into two
    /// unrelated implementations. Keeping the rules separate from the OS probing lets
    /// the classifier work on every platform.
    /// </para>
    /// </summary>
    public readonly record struct Link(
        bool IsUp,
        string TypeName,
        string Name = "",
        string Description = "",
        bool HasDefaultGateway = false);

    /// <summary>
    /// Classify a set of links into <see cref="Ethernet"/>, <see cref="Wireless"/> or
    /// <see cref="Disconnected"/>. Pure and deterministic, so the platform-independent
    /// rules can be unit tested without any network hardware, and the same code decides
    /// Windows and Linux.
    /// </summary>
    public static string Classify(IEnumerable<Link> links, NetworkPlatform platform,
        bool forceOffline = false)
    {
        // No link at all is how "hardware switch is off" / radio-off surfaces on an OS that
        // reports that state. It must win over everything else, including a stale gateway.
        if (forceOffline)
        {
            return Disconnected;
        }

        var wifi = false;

        foreach (var link in links)
        {
            if (!IsUsable(link))
            {
                continue;
            }

            // Wireless is only remembered, not returned: a usable Ethernet link later in the
            // sequence still wins, so the order interfaces arrive in cannot turn a cabled machine
            // into Wireless.
            if (IsWireless(link))
            {
                wifi = true;
                continue;
            }

            // Outside Windows any usable non-wireless interface counts as Ethernet; on Windows
            // its type name has to say so.
            if (platform != NetworkPlatform.Windows ||
                link.TypeName.Contains("ethernet", StringComparison.OrdinalIgnoreCase))
            {
                // Outside Windows any usable non-wireless link counts as Ethernet, so an adapter
                // type name that never says "ethernet" still shows as cabled there; on Windows
                // such an adapter is skipped and the loop goes on.
                return Ethernet;
            }
        }

        // Reached when no usable Ethernet link was found; an empty sequence, or one with only
        // virtual, down or gateway-less links, yields Disconnected.
        return wifi ? Wireless : Disconnected;
    }

    /// <summary>
    /// Virtual and tunnel adapters that can look like a connection but are not the user's link.
    /// Decided by the same single rule on Windows and Unix — type, name prefixes and
    /// name/description markers are checked on every platform.
    /// </summary>
    public static bool IsVirtual(Link link)
    {
        // Checked first because the type name alone is enough and needs no marker scan.
        if (link.TypeName.Contains("loopback", StringComparison.OrdinalIgnoreCase) ||
            link.TypeName.Contains("tunnel", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Exact match only; a prefix test on "lo" would also drop any interface whose name merely
        // starts with those letters.
        if (link.Name.Equals("lo", StringComparison.OrdinalIgnoreCase) ||
            link.Name.Equals("lo0", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Prefixes are checked on every platform, so a Windows adapter whose name begins with
        // "tun", "tap", "wg", "zt" or "br-" is treated as virtual too.
        foreach (var prefix in VirtualNamePrefixes)
        {
            if (link.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        // The markers are matched as substrings anywhere in name, description and type, so a
        // physical adapter whose description merely contains a word such as "virtual" or
        // "miniport" is also dropped.
        var haystack = $"{link.Name} {link.Description} {link.TypeName}";
        foreach (var marker in VirtualMarkers)
        {
            if (haystack.Contains(marker, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsUsable(Link link)
    {
        // A radio or cable can be attached while the path still has no working edge: cable
        // unplugged with only virtual adapters, AP disconnected, carrier loss. No default
        // gateway is the smallest honest signal that every platform agrees on.
        return link.IsUp && link.HasDefaultGateway && !IsVirtual(link);
    }

    private static bool IsWireless(Link link)
    {
        // The type test comes first; name and description patterns only matter when the type name
        // does not say "wireless".
        if (link.TypeName.Contains("wireless", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Linux interface naming (wlan0, wlp2s0, wlx...). Also catches a Wi-Fi
        // adapter reported with a "wifi" name.
        if (link.Name.StartsWith("wlan", StringComparison.OrdinalIgnoreCase) ||
            link.Name.StartsWith("wlp", StringComparison.OrdinalIgnoreCase) ||
            link.Name.StartsWith("wlx", StringComparison.OrdinalIgnoreCase) ||
            link.Name.StartsWith("wifi", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Type name is left out of this search, unlike the virtual check, so only name and
        // description decide here.
        var haystack = $"{link.Name} {link.Description}";
        return haystack.Contains("wi-fi", StringComparison.OrdinalIgnoreCase) ||
               haystack.Contains("wifi", StringComparison.OrdinalIgnoreCase) ||
               // macOS names its radio AirPort even on newer systems.
               haystack.Contains("airport", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// TypeName is the enum name text, e.g. "Ethernet", "Wireless80211" or "Loopback", which is
    /// what the substring tests match against.
    /// </summary>
    private static Link ToLink(NetworkInterface nic) => new(
        nic.OperationalStatus == OperationalStatus.Up,
        nic.NetworkInterfaceType.ToString(),
        nic.Name,
        nic.Description,
        HasDefaultGateway(nic));

    private static bool HasDefaultGateway(NetworkInterface nic)
    {
        // IPInterfaceProperties.GatewayAddresses is already platform-neutral. A hardware
        // disable can leave a recent gateway visible for a moment, so this check is paired
        // with a hard offline switch rather than used as the only transition signal.
        try
        {
            foreach (var gateway in nic.GetIPProperties().GatewayAddresses)
            {
                var addr = gateway.Address;
                // Unspecified, loopback and broadcast addresses count as no gateway; a gateway
                // list holding only these leaves the link unusable.
                if (addr != null &&
                    !IPAddress.IsLoopback(addr) &&
                    !Equals(addr, IPAddress.Any) &&
                    !Equals(addr, IPAddress.IPv6Any) &&
                    !Equals(addr, IPAddress.None))
                {
                    return true;
                }
            }
        }
        catch (NetworkInformationException)
        {
        }

        return false;
    }
}
