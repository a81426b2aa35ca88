/*
 * Keeps a NATS connection alive for one desktop user and routes incoming messages to the dispatch
 * callback. ConnectAsync stops any earlier loop, opens a session once, then starts MaintainAsync
 * on the thread pool. MaintainAsync wakes on a short poll or on the ConnectionLost signal and
 * reopens when the link dropped or the session nears expiry. StopMaintainAsync cancels and awaits
 * the loop before every disconnect or reconnect.
 */
using TalbeMex.Core;
using Microsoft.Extensions.Logging;

namespace SollaTro.Core.Realtime;

public sealed class NatsRealtimeService : IRealtimeService, IAsyncDisposable {

	public NatsRealtimeService(
		IDesktopNatsConnection connection,
		IDesktopNatsCredentialSource credentials,
		Action<DesktopRealtimeEvent> dispatch,
		ILogger<NatsRealtimeService> logger,
		IClock? clock = null) {
		_connection = connection ?? throw new ArgumentNullException(nameof(connection));
		_credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
		_dispatch = dispatch ?? throw new ArgumentNullException(nameof(dispatch));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		_clock = clock ?? new SystemClock();
		// ConnectionLost is hooked for the object's whole life; DisposeAsync unhooks it before
		// disconnecting.
		_connection.ConnectionLost += OnConnectionLost;
	}

	public bool IsConnected {
		get {
			return _connection.IsConnected;
		}
	}

	/// <summary>
	/// Reopen is forced SessionRenewLead before ExpiresAt. Each sleep is capped at HealthPoll, so
	/// IsConnected is rechecked at least that often.
	/// </summary>
	public static readonly TimeSpan SessionRenewLead = TimeSpan.FromMinutes(5);
	public static readonly TimeSpan HealthPoll = TimeSpan.FromSeconds(5);
	public static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(3);
	public static readonly TimeSpan MaxRetryDelay = TimeSpan.FromSeconds(30);
	public static readonly TimeSpan FallbackSessionTtl = TimeSpan.FromMinutes(50);

	private readonly IDesktopNatsConnection _connection;
	private readonly IDesktopNatsCredentialSource _credentials;
	private readonly Action<DesktopRealtimeEvent> _dispatch;
	private readonly ILogger<NatsRealtimeService> _logger;
	private readonly IClock _clock;
	private readonly SemaphoreSlim _gate = new(1, 1);

	private string _userId = string.Empty;
	private string? _accessToken;
	private DesktopNatsSession? _session;
	private CancellationTokenSource? _run;
	private Task? _maintain;
	/// <summary>
	/// Completed by OnConnectionLost to wake MaintainAsync early. It is replaced after each
	/// successful reopen and in StopMaintainAsync, so an old loss cannot trigger a reopen.
	/// </summary>
	private TaskCompletionSource _lost = NewLost();

	public async Task ConnectAsync(string userId, string? accessToken) {
		await StopMaintainAsync().ConfigureAwait(false);

		_userId = userId ?? string.Empty;
		_accessToken = accessToken;
		// With a blank user or token no loop starts, and the service stays idle until the next
		// ConnectAsync.
		if (string.IsNullOrWhiteSpace(_userId) || string.IsNullOrWhiteSpace(_accessToken)) {
			_logger.LogWarning("NATS realtime: skip connect, missing user or API token");
			return;
		}

		var cts = new CancellationTokenSource();
		_run = cts;
		// A failed first open is not thrown; the loop started next retries it.
		await TryOpenAsync(cts.Token).ConfigureAwait(false);
		_maintain = Task.Run(() => MaintainAsync(cts.Token));
	}

	public async Task DisconnectAsync() {
		await StopMaintainAsync().ConfigureAwait(false);
		try {
			await _connection.DisconnectAsync().ConfigureAwait(false);
		} catch (Exception ex) {
			_logger.LogWarning(ex, "NATS realtime: failed to disconnect");
		}
	}

	public async ValueTask DisposeAsync() {
		_connection.ConnectionLost -= OnConnectionLost;
		await DisconnectAsync().ConfigureAwait(false);
		_gate.Dispose();
	}

	/// <summary>
	/// Example: ExpiresAt 20 min ahead gives 15 min, which MaintainAsync caps at 5 s. ExpiresAt 3
	/// min ahead clamps to zero, meaning renew now.
	/// </summary>
	public static TimeSpan DelayUntilRenew(DateTimeOffset now, DateTimeOffset expiresAt) {
		if (!Machine.HasUsageInstant(expiresAt))
			return FallbackSessionTtl;

		var wait = expiresAt - SessionRenewLead - now;
		return wait > TimeSpan.Zero ? wait : TimeSpan.Zero;
	}

	private async Task MaintainAsync(CancellationToken cancellationToken) {
		var retry = RetryDelay;
		while (!cancellationToken.IsCancellationRequested) {
			try {
				var wait = DelayUntilRenew(_clock.UtcNow, _session?.ExpiresAt ?? default);
				if (wait > HealthPoll)
					wait = HealthPoll;

				if (wait > TimeSpan.Zero) {
					await Task.WhenAny(
						Task.Delay(wait, cancellationToken),
						_lost.Task).ConfigureAwait(false);

					if (cancellationToken.IsCancellationRequested)
						break;
				}

				var lost = _lost.Task.IsCompleted;
				// A reopen happens when the loss signal fired, the session is within its renew
				// lead, or the connection reports down.
				var expiring = DelayUntilRenew(_clock.UtcNow, _session?.ExpiresAt ?? default) == TimeSpan.Zero;

				if (!lost && !expiring && _connection.IsConnected)
					continue;

				if (await TryOpenAsync(cancellationToken).ConfigureAwait(false)) {
					_lost = NewLost();
					retry = RetryDelay;
					continue;
				}

				await Task.Delay(retry, cancellationToken).ConfigureAwait(false);
				// Consecutive failed opens wait 3, 6, 12, 24 and 48 s, then 30 s for each later
				// try; a success resets the delay to 3 s.
				retry = retry < MaxRetryDelay
					? TimeSpan.FromMilliseconds(retry.TotalMilliseconds * 2)
					: MaxRetryDelay;
			} catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) {
				break;
			} catch (Exception ex) {
				_logger.LogWarning(ex, "NATS realtime: maintain loop failed");
				try {
					await Task.Delay(retry, cancellationToken).ConfigureAwait(false);
				} catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) {
					break;
				}
			}
		}
	}

	private async Task<bool> TryOpenAsync(CancellationToken cancellationToken) {
		var api = _accessToken;
		var user = _userId;
		if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(api))
			return false;

		await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
		try {
			var session = await _credentials.GetAsync(api, cancellationToken).ConfigureAwait(false);
			if (session is null || string.IsNullOrWhiteSpace(session.Jwt)) {
				_logger.LogWarning("NATS realtime: API did not issue a NATS session");
				return false;
			}

			// An empty Subscribe passes. A non-empty one must exactly equal this user's wildcard
			// subject, or the session is refused before connecting.
			if (!string.IsNullOrWhiteSpace(session.Subscribe)
				&& !string.Equals(session.Subscribe, NatsSubjects.DesktopUserWildcard(user), StringComparison.Ordinal)) {
				_logger.LogWarning("NATS realtime: session subscribe {Subscribe} does not match current user", session.Subscribe);
				return false;
			}

			await _connection.ConnectAsync(session, cancellationToken).ConfigureAwait(false);
			// Both the per-user wildcard and every subject under desktop.broadcast feed
			// OnMessageAsync. _session is set only after both subscriptions succeed.
			await _connection.SubscribeAsync(NatsSubjects.DesktopUserWildcard(user), OnMessageAsync, cancellationToken).ConfigureAwait(false);
			await _connection.SubscribeAsync("desktop.broadcast.>", OnMessageAsync, cancellationToken).ConfigureAwait(false);

			_session = session;
			_logger.LogInformation("NATS realtime: session ready until {ExpiresAt:o}", session.ExpiresAt);
			return true;
		} catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) {
			throw;
		} catch (Exception ex) {
			_logger.LogWarning(ex, "NATS realtime: failed to connect");
			return false;
		} finally {
			_gate.Release();
		}
	}

	private async Task StopMaintainAsync() {
		var cts = _run;
		var loop = _maintain;
		// Fields are cleared before awaiting so that a later ConnectAsync starts fresh.
		// Cancellation from the loop is swallowed.
		_run = null;
		_maintain = null;

		if (cts is not null)
			await cts.CancelAsync().ConfigureAwait(false);

		if (loop is not null) {
			try {
				await loop.ConfigureAwait(false);
			} catch (OperationCanceledException) {
			}
		}

		cts?.Dispose();
		_lost = NewLost();
	}

	private void OnConnectionLost(object? sender, EventArgs e) {
		_lost.TrySetResult();
	}

	private static TaskCompletionSource NewLost() {
		return new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
	}

	private async Task OnMessageAsync(string subject, ReadOnlyMemory<byte> payload, CancellationToken cancellationToken) {
		try {
			var evt = DesktopRealtimeRouter.Route(subject, payload, _userId);
			if (evt is not null)
				_dispatch(evt);
		} catch (Exception ex) {
			_logger.LogWarning(ex, "NATS realtime: failed to route {Subject}", subject);
		}

		await Task.CompletedTask.ConfigureAwait(false);
	}
}
