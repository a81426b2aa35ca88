/*
 * Keeps one SSH RSA private key per signed-in user. The key is loaded from the secret store under
 * a name built from the user id, or generated and stored when absent, then cached in memory with
 * the user it belongs to. EnsureRegisteredAsync derives the public key from that PEM and sends it
 * to the server with the session's access token, ignoring any failure.
 */
using SollaTro.App.Services.Session;
using SollaTro.Core.Realtime;
using SollaTro.Sync.Util;

namespace SollaTro.App.Services.Sync;

/// <summary>Per-account device SSH key. Private PEM stays in secret storage.</summary>
public sealed class SftpDeviceKeyService
{
    private readonly ISessionService _session;
    private readonly ISecretStore _secrets;
    /// <summary>
    /// Cached PEM together with the user it was loaded for; a different user id makes EnsureLocal
    /// load again.
    /// </summary>
    private string? _pem;
    private string? _pemUserId;

    public SftpDeviceKeyService(ISessionService session, ISecretStore secrets)
    {
        _session = session;
        _secrets = secrets;
    }

    public string? PrivateKeyPem
    {
        get
        {
            EnsureLocal();
            return _pem;
        }
    }

    public void EnsureLocal()
    {
        var userId = _session.UserId;
        // With no signed-in user the cache is left as it is.
        if (string.IsNullOrWhiteSpace(userId)) return;
        // A key already loaded is kept while the same user stays signed in.
        if (!string.IsNullOrWhiteSpace(_pem) && _pemUserId == userId) return;

        var key = "sftp-private-key:" + userId;
        _pemUserId = userId;
        var stored = _secrets.Get(key);
        if (!string.IsNullOrWhiteSpace(stored))
        {
            _pem = stored;
            return;
        }

        // The generated key is kept in memory for this run whether or not the secret store accepts
        // it.
        var (pem, _) = SshRsaKey.Create();
        if (_secrets.Set(key, pem))
            _pem = pem;
        else
            _pem = pem;
    }

    public async Task EnsureRegisteredAsync(CancellationToken cancellationToken = default)
    {
        EnsureLocal();
        var jwt = _session.AccessToken;
        // Skips registration when there is no key or no access token.
        if (string.IsNullOrWhiteSpace(_pem) || string.IsNullOrWhiteSpace(jwt)) return;
        var pub = SshRsaKey.PublicFromPem(_pem);
        try
        {
            // Registration errors are swallowed, so callers cannot tell whether the key reached
            // the server.
            await new ApiSftpKeyRegistrar().RegisterAsync(jwt, pub, cancellationToken).ConfigureAwait(false);
        }
        catch
        {
        }
    }
}
