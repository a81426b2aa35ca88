using Flurl.Http;

namespace SollaTro.App.Services.Sync;

/// <summary>
/// Hands the device's public SSH key (one OpenSSH "ssh-rsa ..." line) to the backend at
/// <c>auth/sftp-key</c>, so the SFTP accounts accept the device key when no password is at hand.
/// A refused answer throws; SftpDeviceKeyService swallows it.
/// </summary>
public sealed class ApiSftpKeyRegistrar
{
    private readonly string _url = SollaTro.Core.Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/auth/sftp-key";

    public Task RegisterAsync(string jwt, string publicOpenSsh, CancellationToken cancellationToken)
        => _url
            .WithOAuthBearerToken(jwt)
            .WithTimeout(30)
            .PostJsonAsync(new { publicKey = publicOpenSsh }, cancellationToken: cancellationToken);
}
