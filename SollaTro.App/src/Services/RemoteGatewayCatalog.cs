/*
 * Caches one snapshot of the remote gateway list together with the user's country code, and hands
 * out deep copies of it. GetAsync returns the cached snapshot while it is under 60 seconds old.
 * Otherwise it starts a load or joins the one already running, so concurrent callers share a
 * single fetch. A load calls the rental and user services in parallel, adds or completes a Vietnam
 * entry, and stores the result under _gate. Clear bumps a generation counter so that a load begun
 * before it cannot store its result afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using SollaTro.App.Services.Session;
using Newtonsoft.Json;

namespace SollaTro.App.Services;

    /// <summary>
    /// One gateway snapshot, hydrated before a remote-desktop window opens.
    /// </summary>
    public sealed class RemoteGatewayCatalog
    {
        /// <summary>
        /// Freshness is a strict comparison: a snapshot loaded at 10:00:00 UTC is served from cache
        /// until just before 10:01:00 and is reloaded from then on.
        /// </summary>
        static readonly TimeSpan RefreshAfter = TimeSpan.FromSeconds(60);
        const string VietnamGatewayCode = "VIETNAM";
        const string VietnamPingDomain = "203.0.113.10";

        readonly IRentalManager _rental;
        readonly IUserManager _users;
        readonly ISessionService _session;
        readonly object _gate = new();
        /// <summary>
        /// This is the in-flight load shared by all callers; it is null when no load is running.
        /// </summary>
        Task<RemoteGatewaySnapshot?>? _loading;
        RemoteGatewaySnapshot? _snapshot;
        /// <summary>
        /// Each load records the value it started with and drops its result if Clear changed the
        /// value in the meantime.
        /// </summary>
        int _generation;

        public RemoteGatewayCatalog(IRentalManager rental, IUserManager users, ISessionService session)
        {
            _rental = rental;
            _users = users;
            _session = session;
        }

        public void Warm()
        {
            // Preloads without waiting; load failures are logged inside LoadAndStoreAsync and not
            // thrown.
            _ = GetAsync();
        }

        public void Clear()
        {
            lock (_gate)
            {
                // _loading is reset too, so the next GetAsync starts a new load and does not join
                // the discarded one.
                _generation++;
                _snapshot = null;
                _loading = null;
            }
        }

        public bool TryCopy(out RemoteGatewaySnapshot? snapshot)
        {
            // Never loads and ignores age, so a stale snapshot is still copied out.
            lock (_gate)
            {
                if (_snapshot is null)
                {
                    snapshot = null;
                    return false;
                }

                snapshot = _snapshot.Copy();
                return true;
            }
        }

        public async Task<RemoteGatewaySnapshot?> GetAsync()
        {
            Task<RemoteGatewaySnapshot?> loading;
            lock (_gate)
            {
                if (IsFresh())
                    return _snapshot!.Copy();
                // Only the first caller after the snapshot goes stale creates the task; later
                // callers await the same one.
                _loading ??= LoadAndStoreAsync(_generation);
                loading = _loading;
            }

            await loading.ConfigureAwait(false);
            // Reads the stored snapshot instead of the task's result. After a failed load this
            // returns the previous, stale snapshot. After a Clear it returns null unless a newer
            // load has stored one.
            lock (_gate)
                return _snapshot?.Copy();
        }

        bool IsFresh()
        {
            return _snapshot is not null && DateTime.UtcNow - _snapshot.LoadedAtUtc < RefreshAfter;
        }

        async Task<RemoteGatewaySnapshot?> LoadAndStoreAsync(int generation)
        {
            RemoteGatewaySnapshot? loaded = null;
            try
            {
                loaded = await LoadCoreAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppLog.Warn(GetType(), "Gateway preload failed.", ex);
            }

            lock (_gate)
            {
                // A load from before Clear returns null and leaves the state as the newer
                // generation set it.
                if (generation != _generation)
                    return null;
                // A failed load keeps the previous snapshot.
                if (loaded is not null)
                    _snapshot = loaded;
                _loading = null;
                return _snapshot?.Copy();
            }
        }

        async Task<RemoteGatewaySnapshot?> LoadCoreAsync()
        {
            // Both calls block, so they run in parallel on the thread pool. An exception from
            // FetchGateways reaches the catch in LoadAndStoreAsync, while ReadCountryCode handles
            // its own.
            var gatewaysTask = Task.Run(FetchGateways);
            var countryTask = Task.Run(ReadCountryCode);
            await Task.WhenAll(gatewaysTask, countryTask).ConfigureAwait(false);

            var gateways = gatewaysTask.Result;
            // Without a gateway list there is no snapshot, even when the country code was found.
            if (gateways is null)
                return null;
            // Delays from the service are reset to 0 before the list is cached.
            foreach (var gateway in gateways)
                gateway.TimeDelay = 0;
            AppLog.Info(
                GetType(),
                "Gateway list ready: " + string.Join(", ", gateways.Select(g => g.NameCode + "/" + g.Name)) +
                " country=" + countryTask.Result);
            return new RemoteGatewaySnapshot(gateways, countryTask.Result, DateTime.UtcNow);
        }

        List<GatewayStatusEntity>? FetchGateways()
        {
            var request = new RemoteGatewayViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build()
            };
            var result = _rental.RemoteGatewayView(request);
            if (result?.Result != ExecutionResult.Status.Success)
                return null;
            var text = result.Data?.ToString();
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var body = JsonConvert.DeserializeObject<RemoteGatewayViewResponse>(text);
            // A missing body or missing data gives an empty list. EnsureVietnam then adds its
            // entry, so a successful call with no gateways yields a list of one.
            var gateways = body?.Data ?? [];
            EnsureVietnam(gateways);
            return gateways;
        }

        string? ReadCountryCode()
        {
            try
            {
                var request = new UserInformationRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build()
                };
                var result = _users.HandleUserInformation(request);
                if (result?.Result == ExecutionResult.Status.Success)
                {
                    var body = JsonConvert.DeserializeObject<UserInformationResponse>(result.Data?.ToString() ?? "");
                    var countryCode = body?.Data?.CountryCode;
                    // A blank country code falls back to Region, and any value found is trimmed
                    // before it is returned.
                    if (string.IsNullOrWhiteSpace(countryCode))
                        countryCode = body?.Data?.Region;
                    if (!string.IsNullOrWhiteSpace(countryCode))
                        return countryCode.Trim();
                }
            }
            catch (Exception ex)
            {
                AppLog.Warn(GetType(), "Country lookup failed, using the session channel: " + ex.Message);
            }

            // Reached on an exception, a non-success result or blank values: the result is null
            // for the AWSS3 transfer type and "VN" otherwise.
            return _session.TransferType == Core.Sync.Enum.EnumTranferServerType.AWSS3 ? null : "VN";
        }

        static void EnsureVietnam(List<GatewayStatusEntity> gateways)
        {
            // The match is on the trimmed NameCode, ignoring case, so " vietnam " matches. Only
            // the first match is filled in, and only its blank fields.
            var vietnam = gateways.FirstOrDefault(g =>
                string.Equals(g.NameCode?.Trim(), VietnamGatewayCode, StringComparison.OrdinalIgnoreCase));
            if (vietnam is not null)
            {
                if (string.IsNullOrWhiteSpace(vietnam.Domain))
                    vietnam.Domain = VietnamPingDomain;
                if (string.IsNullOrWhiteSpace(vietnam.Country))
                    vietnam.Country = "Vietnam";
                if (string.IsNullOrWhiteSpace(vietnam.Name))
                    vietnam.Name = "Vietnam";
                return;
            }

            gateways.Add(new GatewayStatusEntity
            {
                Name = "Vietnam",
                NameCode = VietnamGatewayCode,
                Description = "Vietnam",
                Country = "Vietnam",
                Domain = VietnamPingDomain,
                TimeDelay = 0
            });
        }
    }

    /// <summary>
    /// Keeps the list it was given. Copy builds a new list of cloned entities and keeps
    /// LoadedAtUtc, so a copy's age is measured from the original load.
    /// </summary>
    public sealed class RemoteGatewaySnapshot
    {
        public RemoteGatewaySnapshot(IReadOnlyList<GatewayStatusEntity> gateways, string? countryCode, DateTime loadedAtUtc)
        {
            Gateways = gateways;
            CountryCode = countryCode;
            LoadedAtUtc = loadedAtUtc;
        }

        public IReadOnlyList<GatewayStatusEntity> Gateways { get; }
        public string? CountryCode { get; }
        public DateTime LoadedAtUtc { get; }

        public RemoteGatewaySnapshot Copy()
        {
            return new RemoteGatewaySnapshot(Gateways.Select(Clone).ToList(), CountryCode, LoadedAtUtc);
        }

        static GatewayStatusEntity Clone(GatewayStatusEntity gateway)
        {
            // Only these six properties carry over; any other property of the entity keeps its
            // default in the clone.
            return new GatewayStatusEntity
            {
                Name = gateway.Name,
                Description = gateway.Description,
                NameCode = gateway.NameCode,
                Country = gateway.Country,
                Domain = gateway.Domain,
                TimeDelay = gateway.TimeDelay
            };
        }
    }
