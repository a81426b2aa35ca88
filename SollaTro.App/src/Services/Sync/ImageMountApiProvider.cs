/*
 * Client for a remote image-mount service. It remembers, per instance, which machine's image is
 * mounted and forwards file operations on that image over HTTP. MountAsync or IsMountedAsync set
 * MachineId when the server reports Mounted true, while UnmountAsync and a negative IsMountedAsync
 * reset it to 0. Every file operation calls EnsureMounted first, so it needs a prior successful
 * mount or check. SendAsync posts an encrypted body, decrypts the reply into an ExecutionResult
 * and throws unless it reports Success, whereas SendNoContentAsync discards the reply.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Flurl.Http;
using SollaTro.App.Services.Session;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Helper.Request;
using Newtonsoft.Json;

namespace SollaTro.App.Services.Sync;

public sealed class ImageMountApiProvider : IImageMountProvider
{
    private readonly ISessionService _session;
    /// <summary>
    /// Each call appends the machine id and an action to this base, e.g. listing on machine 7 hits
    /// {_baseUrl}/7/entries?path=...
    /// </summary>
    private readonly string _baseUrl = talbeMexHost.AppDesktopApi + "/api/v1/app/image-mounts";

    public ImageMountApiProvider(ISessionService session) => _session = session;

    public int MachineId { get; private set; }

    /// <summary>
    /// 0 means nothing is mounted; any positive id counts as mounted.
    /// </summary>
    public bool IsMounted => MachineId > 0;

    public async Task<bool> MountAsync(int machineId, CancellationToken cancellationToken = default)
    {
        var response = await SendAsync<MountStatus>($"{_baseUrl}/{machineId}", HttpMethod.Post, null, cancellationToken)
            .ConfigureAwait(false);
        // A null response (no Data) or Mounted false leaves MachineId unchanged and returns false.
        if (response?.Mounted == true)
        {
            MachineId = machineId;
            return true;
        }
        return false;
    }

    public async Task<bool> IsMountedAsync(int machineId, CancellationToken cancellationToken = default)
    {
        var response = await SendAsync<MountStatus>($"{_baseUrl}/{machineId}", HttpMethod.Get, null, cancellationToken)
            .ConfigureAwait(false);
        if (response?.Mounted == true)
        {
            MachineId = machineId;
            return true;
        }

        // Cleared only when the remembered id is the one queried, so checking some other unmounted
        // machine keeps the current mount.
        if (MachineId == machineId)
            MachineId = 0;
        return false;
    }

    public async Task UnmountAsync(CancellationToken cancellationToken = default)
    {
        // Nothing recorded means no request, so calling this again after an unmount does nothing.
        if (MachineId <= 0)
            return;

        // Sent directly with a 30 second timeout instead of SendAsync's 600, and the reply is not
        // read; if the call throws, MachineId keeps its value.
        _ = await $"{_baseUrl}/{MachineId}"
            .WithOAuthBearerToken(Token)
            .WithTimeout(30)
            .DeleteAsync(cancellationToken: cancellationToken)
            .ConfigureAwait(false);
        MachineId = 0;
    }

    public async Task<IReadOnlyList<MountedImageFile>> ListAsync(string path, CancellationToken cancellationToken = default)
    {
        EnsureMounted();
        // The path is escaped so slashes and spaces stay inside the query value; a reply without
        // Data yields an empty list.
        return await SendAsync<MountedImageFile[]>(
                $"{_baseUrl}/{MachineId}/entries?path={Uri.EscapeDataString(path)}",
                HttpMethod.Get,
                null,
                cancellationToken)
            .ConfigureAwait(false) ?? [];
    }

    public Task CreateDirectoryAsync(string path, CancellationToken cancellationToken = default)
    {
        EnsureMounted();
        return SendNoContentAsync($"{_baseUrl}/{MachineId}/directories", HttpMethod.Post, new { path }, cancellationToken);
    }

    public Task RenameAsync(string path, string newName, CancellationToken cancellationToken = default)
    {
        EnsureMounted();
        return SendNoContentAsync($"{_baseUrl}/{MachineId}/rename", HttpMethod.Post, new { path, newName }, cancellationToken);
    }

    public Task DeleteAsync(string path, CancellationToken cancellationToken = default)
    {
        EnsureMounted();
        return SendNoContentAsync($"{_baseUrl}/{MachineId}/entries?path={Uri.EscapeDataString(path)}",
            HttpMethod.Delete, null, cancellationToken);
    }

    private async Task<T?> SendAsync<T>(string url, HttpMethod method, object? body, CancellationToken cancellationToken)
    {
        var request = url
            .WithHeader("Content-Type", "application/json")
            .WithOAuthBearerToken(Token)
            .WithTimeout(600);

        // Every method other than GET is sent as POST with the encrypted body; a null body posts
        // an empty string.
        var response = method == HttpMethod.Get
            ? await request.GetAsync(cancellationToken: cancellationToken).ConfigureAwait(false)
            : await request
                .PostStringAsync(body == null ? string.Empty : EncryptionHelper.Encrypt(body), cancellationToken)
                .ConfigureAwait(false);

        var encrypted = await response.GetJsonAsync<EncryptionEntity>().ConfigureAwait(false);
        var result = JsonConvert.DeserializeObject<ExecutionResult>(EncryptionHelper.Decrypt(encrypted));
        // A reply that fails to parse or is not Success throws, using the server's message when
        // present.
        if (result is not { Result: ExecutionResult.Status.Success })
            throw new InvalidOperationException(result?.Message ?? "Image mount API request failed.");
        // Data is turned back into JSON text and deserialized as T; null Data gives default(T).
        return result.Data == null ? default : JsonConvert.DeserializeObject<T>(result.Data.ToString());
    }

    private async Task SendNoContentAsync(string url, HttpMethod method, object? body, CancellationToken cancellationToken)
    {
        var request = url
            .WithHeader("Content-Type", "application/json")
            .WithOAuthBearerToken(Token)
            .WithTimeout(600);
        // DELETE carries no body; any other method posts the encrypted body.
        if (method == HttpMethod.Delete)
        {
            _ = await request.DeleteAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
            return;
        }

        _ = await request.PostStringAsync(EncryptionHelper.Encrypt(body), cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Read on every request, so a token refreshed in the session is picked up without rebuilding
    /// this provider.
    /// </summary>
    private string Token => _session.AccessToken
        ?? throw new InvalidOperationException("The user is not authenticated.");

    private void EnsureMounted()
    {
        if (MachineId <= 0)
            throw new InvalidOperationException("No image is mounted.");
    }

    /// <summary>
    /// Shape of the mount and status replies.
    /// </summary>
    private sealed record MountStatus(bool Mounted);
}
