namespace SollaTro.Rdp;

/// <summary>
/// What an RDP session connects to and signs in with; the remote desktop tab fills it from the
/// machine's connection info and <see cref="MacEmbeddedRdpClient"/> hands it to the native core.
/// </summary>
public sealed class RdpConnectionOptions
{
    public string Host { get; init; } = string.Empty;

    public int Port { get; init; }

    public string Username { get; init; } = string.Empty;

    public string Password { get; init; } = string.Empty;

    public string Domain { get; init; } = string.Empty;

    public bool IsGateway { get; init; }

    /// <summary>
    /// Used only while <see cref="IsGateway"/> is set.
    /// </summary>
    [Obsolete("Read only while IsGateway is set.")]
    public string GatewayHostname { get; init; } = string.Empty;
}
