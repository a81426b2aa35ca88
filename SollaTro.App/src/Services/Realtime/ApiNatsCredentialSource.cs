using Flurl.Http;
using SollaTro.Core.Constants;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Realtime;
using TalbeMex.Core;

namespace SollaTro.App.Services.Realtime;

/// <summary>
/// Exchanges the user's access token for a NATS session at <c>auth/nats</c> (v2 envelope,
/// data = {url, jwt, subscribe, expiresAt}). A refused or empty answer gives null, which
/// NatsRealtimeService treats as "no session issued" and retries later.
/// </summary>
public sealed class ApiNatsCredentialSource : IDesktopNatsCredentialSource
{
    private readonly string _url = SollaTro.Core.Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/auth/nats";

    public async Task<DesktopNatsSession> GetAsync(string accessToken, CancellationToken cancellationToken = default)
    {
        var response = await _url
            .WithOAuthBearerToken(accessToken)
            .WithTimeout(30)
            .AllowAnyHttpStatus()
            .GetJsonAsync<EncryptionEntity>(cancellationToken)
            .ConfigureAwait(false);
        return response is { Success: true, Data: { } data } ? data.ToObject<DesktopNatsSession>()! : null!;
    }
}
