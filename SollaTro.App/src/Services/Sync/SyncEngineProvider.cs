using Amazon.Runtime;
using TalbeMex.Core;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Settings;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Settings;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync;
using SollaTro.Sync.Interface;
using SollaTro.Sync.Provider;
using SollaTro.Sync.Util;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace SollaTro.App.Services.Sync;

/// <summary>
/// Hands out one shared sync engine per signed-in session; Reset drops it so the next GetOrCreate
/// builds a fresh one for the new account.
/// </summary>
public sealed class SyncEngineProvider : ISyncEngineProvider
{
    private readonly ISessionService _session;
    private readonly StorageCredentialCache _storage;
    private readonly SftpDeviceKeyService _deviceKey;
    private readonly ITransferTypeService _transferType;
    private readonly ISettingsService _settings;
    private readonly string _saveInfoDbPath;
    private readonly string _xStorageDbPath;

    /// <summary>
    /// App-wide coordinator for sync-SDK input calls; wired into the provider
    /// (<see cref="Create"/>) and used for token rotation.
    /// </summary>
    private readonly SyncInputJobCoordinator _syncJobs;
    private ITalbemexSyncAppProvider? _provider;
    private Task? _initTask;
    // Never block the UI thread: the first sync engine is created on a thread-pool thread
    // and its WaitingFirstInit is awaited with `await`. This lock
    // only guards the cheap, synchronous singleton assignment/read.
    private readonly object _createLock = new();

    public SyncEngineProvider(ISessionService session, ITransferTypeService transferType, StorageCredentialCache storage, SftpDeviceKeyService deviceKey, SyncInputJobCoordinator syncJobs, ISettingsService settings,
        string? saveInfoDbPath = null, string? xStorageDbPath = null)
    {
        _session = session;
        _transferType = transferType;
        _storage = storage;
        _deviceKey = deviceKey;
        _syncJobs = syncJobs;
        _settings = settings;
        _saveInfoDbPath = saveInfoDbPath!;
        _xStorageDbPath = xStorageDbPath!;
        // Token rotation goes through the shared coordinator.
        _syncJobs.ApplyToken = UpdateTokenIfLive;
    }

    public ITalbemexSyncAppProvider? Current => _provider;

    public ITalbemexSyncAppProvider GetOrCreate()
    {
        // The fast path skips the lock once an engine exists; under the lock, ??= makes concurrent
        // first callers share one instance.
        if (_provider is not null) return _provider;
        lock (_createLock)
            return _provider ??= Create();
    }

    /// <summary>
    /// The cached task lets every caller await the same first initialization; Reset clears it so
    /// the next call initializes the new engine. A restored session has no password: the SFTP
    /// accounts then take the device key, registered first.
    /// </summary>
    public Task EnsureInitializedAsync()
        => _initTask ??= Task.Run(async () =>
        {
            if (string.IsNullOrEmpty(_session.Password)) await _deviceKey.EnsureRegisteredAsync();
            await GetOrCreate().WaitingFirstInit();
        });

    public void UpdateTokenIfLive(string token)
    {
        // Blank tokens are ignored, and with no live engine the token is dropped, not kept for
        // later.
        if (string.IsNullOrWhiteSpace(token)) return;
        _provider?.UpdateToken(token);
    }

    public void Reset()
    {
        // Keep the old engine before clearing the fields, so teardown still reaches it while
        // GetOrCreate can already build a new one.
        var previous = _provider;
        _provider = null;
        _initTask = null;
        if (previous is null) return;
        // Clear storage credentials and local cache synchronously so there is no
        // window where the old account's data is accessible after logout.
        _storage.Clear();
        previous.ClearSessionData();
        // Logout() is best-effort, fully detached, and crash-proof.
        _ = Task.Run(async () =>
        {
            try { await previous.Logout(); } catch { /* never crash the app on sign-out */ }
        });
    }

    /// <summary>
    /// Transfer type, session values and bucket settings are fixed here until Reset; AWS
    /// credentials are fetched through the lambda on each use. Missing session fields become empty
    /// strings.
    /// </summary>
    private ITalbemexSyncAppProvider Create()
    {
        var settings = _settings.Current;
        var storage = _storage.Current();
        // Ensure the local device keypair exists before handing its private half to the SDK.
        _deviceKey.EnsureLocal();

        var provider = new TalbemexSyncAppProvider(
            _transferType.Effective,
            _session.Username ?? string.Empty,
            _session.UserId ?? string.Empty,
            _session.Password ?? string.Empty,
            _session.AccessToken ?? string.Empty,
            Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "1.0.0",
            talbeMexHost.Sftp,
            talbeMexHost.Sftp_port,
            storage.Bucket,
            storage.Repository,
            string.Empty,
            string.Empty,
            settings.LimitBandwidth,
            settings.UploadLimit,
            settings.DownloadLimit,
            settings.LimitBandwidthS3,
            settings.UploadLimitS3,
            settings.DownloadLimitS3,
            _saveInfoDbPath!,
            _xStorageDbPath!,
            storage.Cloudflare,
            new DelegatingAwsCredentials(() => _storage.Credentials()),
            storage.Endpoint,
            _deviceKey.PrivateKeyPem,
            _syncJobs);

        return provider;
    }
}
