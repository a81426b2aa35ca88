namespace SollaTro.App.Services;

/// <summary>
/// Direct (non-Vietnam) gateway addressing: a gateway's domain names its server host, and the
/// machine is reached at its own address (host[:port], RDP port 3389 when none is given).
/// </summary>
public static class Global2Remote
{
    public const int DefaultRdpPort = 3389;

    public static bool TryServerHost(string? domain, out string host)
    {
        host = domain?.Trim() ?? string.Empty;
        return host.Length > 0 && Uri.CheckHostName(host) != UriHostNameType.Unknown;
    }

    public static bool TryDirectAddress(string? domain, string? machineAddress, out string host, out int port)
    {
        host = string.Empty;
        port = DefaultRdpPort;
        if (!TryServerHost(domain, out _) || string.IsNullOrWhiteSpace(machineAddress))
            return false;
        var address = machineAddress.Trim();
        var colon = address.LastIndexOf(':');
        if (colon > 0 && int.TryParse(address[(colon + 1)..], out var p))
        {
            host = address[..colon];
            port = p;
        }
        else
        {
            host = address;
        }
        return true;
    }
}

/// <summary>Builds a plain .rdp file for a direct address.</summary>
public static class RdpFileBuilder
{
    public sealed record RdpFile(string FileName, string Content);

    public static RdpFile BuildDirectAddress(string address, string? user, string fileName) =>
        new(fileName,
            $"full address:s:{address}\r\nusername:s:{user}\r\nprompt for credentials:i:1\r\nscreen mode id:i:2\r\n");
}
