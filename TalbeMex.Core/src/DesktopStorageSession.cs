/*
 * Init-only holder for a storage access key, secret and session token, plus bucket, repository,
 * endpoint, a Cloudflare flag and expiry; every string starts empty rather than null.
 */
namespace TalbeMex.Core;

public sealed class DesktopStorageSession
{
    public string AccessKeyId { get; init; } = string.Empty;
    public string SecretAccessKey { get; init; } = string.Empty;
    public string SessionToken { get; init; } = string.Empty;
    public string Bucket { get; init; } = string.Empty;
    public string Repository { get; init; } = string.Empty;
    public string Endpoint { get; init; } = string.Empty;
    public bool Cloudflare { get; init; }
    public DateTimeOffset ExpiresAt { get; init; }
}
