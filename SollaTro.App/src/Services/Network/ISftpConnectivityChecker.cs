namespace SollaTro.App.Services.Network;

/// <summary>
/// Cheap SFTP reachability check used to gate the login call, so a blocked network can be reported
/// with a proper message instead of a long timeout.
/// </summary>
public interface ISftpConnectivityChecker
{
    /// <summary>
    /// Takes a token so the caller can bound the probe instead of waiting out a long timeout.
    /// </summary>
    Task<bool> IsReachableAsync(CancellationToken ct);
}
