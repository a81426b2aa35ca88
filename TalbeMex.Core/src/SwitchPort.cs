namespace TalbeMex.Core;

/// <summary>Single device register (switch port row / IP).</summary>
/// <remarks>Maps to SQL table <c>dbo.SwitchPorts</c>, schema in <c>columns_structure_last/machine_ip_assignment_migration.sql</c>.</remarks>
public sealed class SwitchPort
{
    /// <summary>IPv4 or placeholder used by ops (unique with <c>Interface</c>).</summary>
    public string Ip { get; set; } = string.Empty;

    public string? Interface { get; set; }
}

/// <summary>Canonical route segments and constraint name for API version 1.</summary>
public static class ClientPlatformRoute
{
    public const string Web = "web";
    public const string App = "app";
    public const string ConstraintName = "clientPlatform";

    public static bool TryParse(string? token, out ClientPlatform platform)
    {
        // Case and surrounding whitespace are ignored, so " WEB " parses. A null token falls to
        // default and returns false.
        switch (token?.Trim().ToLowerInvariant())
        {
            case Web:
                platform = ClientPlatform.WebApp;
                return true;
            case App:
                platform = ClientPlatform.DesktopApp;
                return true;
            default:
                platform = default;
                return false;
        }
    }

    /// <summary>
    /// Only WebApp and DesktopApp map back; any other enum value throws, so only those two
    /// round-trip with TryParse.
    /// </summary>
    public static string ToRoute(ClientPlatform platform) => platform switch
    {
        ClientPlatform.WebApp => Web,
        ClientPlatform.DesktopApp => App,
        _ => throw new ArgumentOutOfRangeException(nameof(platform), platform,
            "Unsupported API platform."),
    };
}
