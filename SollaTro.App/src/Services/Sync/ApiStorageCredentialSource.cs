using Flurl.Http;
using SollaTro.Core.Helper.Request;
using TalbeMex.Core;

namespace SollaTro.App.Services.Sync;

/// <summary>
/// Exchanges the user's access token for a short-lived object-storage session at <c>auth/storage</c>
/// (v2 envelope, data = {accessKeyId, secretAccessKey, sessionToken, bucket, repository, endpoint,
/// cloudflare, expiresAt}). A refused or empty answer gives null, which StorageCredentialCache turns
/// into "credentials are not available".
/// </summary>
public sealed class ApiStorageCredentialSource
{
    private readonly string _url = SollaTro.Core.Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/auth/storage";

    public async Task<DesktopStorageSession?> GetAsync(string jwt)
    {
        var response = await _url
            .WithOAuthBearerToken(jwt)
            .WithTimeout(30)
            .AllowAnyHttpStatus()
            .GetJsonAsync<EncryptionEntity>()
            .ConfigureAwait(false);
        return response is { Success: true, Data: { } data } ? data.ToObject<DesktopStorageSession>() : null;
    }
}
