using System.Net.NetworkInformation;
using System.Net.Sockets;
using SollaTro.Core;

namespace SollaTro.App.Services.Network;

// Traffic must leave ---- anything that confirms the target is reachable is
// "OK" from the user's point of view.
public sealed class SftpConnectivityChecker : ISftpConnectivityChecker
{
    private static readonly string Host = SollaTro.Core.Constants.Requests.talbeMexHost.Sftp;
    private static readonly int Port = SollaTro.Core.Constants.Requests.talbeMexHost.Sftp_port;
    // A host on this machine needs no network interface; the connect below decides for it.
    private static readonly bool HostIsLoopback = string.Equals(Host, "localhost", StringComparison.OrdinalIgnoreCase)
        || (System.Net.IPAddress.TryParse(Host, out var address) && System.Net.IPAddress.IsLoopback(address));
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(3);

    public async Task<bool> IsReachableAsync(CancellationToken ct)
    {
        // No usable network interface at all -> nothing can possibly reach an SFTP host elsewhere.
        bool hasNetwork = NetworkInterface.GetAllNetworkInterfaces()
            .Any(nic =>
                nic.OperationalStatus == OperationalStatus.Up &&
                (nic.NetworkInterfaceType.ToString().Contains("ethernet", StringComparison.OrdinalIgnoreCase) ||
                 nic.NetworkInterfaceType.ToString().Contains("wireless", StringComparison.OrdinalIgnoreCase)));

        if (!hasNetwork && !HostIsLoopback)
        {
            return false;
        }

        // A short TCP connect is enough to confirm SFTP egress works,
        // without pulling in an SFTP library or ever needing to authenticate.
        using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // The 3 s limit is linked to the caller's token, so either one aborts the connect attempt.
        timeoutCts.CancelAfter(ConnectTimeout);

        try
        {
            using var client = new TcpClient();
            await client.ConnectAsync(Host, Port, timeoutCts.Token);
            return true;
        }
        catch when (!ct.IsCancellationRequested)
        {
            // A refused, unresolved or timed-out connect returns false; cancellation by the caller
            // skips this filter and propagates instead.
            return false;
        }
    }
}
