/*
 * Init-only holder for a NATS URL, JWT, subscribe subject and expiry; strings start empty.
 */
namespace TalbeMex.Core;

public sealed class DesktopNatsSession
{
    public string Url { get; init; } = string.Empty;
    public string Jwt { get; init; } = string.Empty;
    public string Subscribe { get; init; } = string.Empty;
    public DateTimeOffset ExpiresAt { get; init; }
}
