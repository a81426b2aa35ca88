/*
 * Keeps at most one NATS connection for the desktop realtime service. SubscribeAsync needs a prior
 * successful ConnectAsync. DisconnectAsync, also reached through DisposeAsync, disposes the
 * subscriptions and then the connection. The lock guards only the connection field and the
 * subscription list.
 */
using NATS.Client.Core;
using SollaTro.Core.Realtime;
using TalbeMex.Core;

namespace SollaTro.App.Services.Realtime;

/// <summary>
/// IDesktopNatsConnection over NATS.Client.Core. Each ConnectAsync opens a fresh connection with the
/// session's url and token (the previous one is closed first); each subscription pumps its messages
/// to the handler on a background task until the connection closes or the token is cancelled.
/// </summary>
public sealed class NatsDesktopConnection : IDesktopNatsConnection, IAsyncDisposable
{
    private readonly object _sync = new();
    private NatsConnection? _connection;
    private readonly List<INatsSub<byte[]>> _subscriptions = [];

    public bool IsConnected => _connection?.ConnectionState == NatsConnectionState.Open;

    public event EventHandler? ConnectionLost;

    public async Task ConnectAsync(DesktopNatsSession session, CancellationToken cancellationToken = default)
    {
        await DisconnectAsync().ConfigureAwait(false);
        var connection = new NatsConnection(new NatsOpts
        {
            Url = session.Url,
            Name = "sollatro-desktop",
            AuthOpts = NatsAuthOpts.Default with { Token = session.Jwt },
        });
        connection.ConnectionDisconnected += OnDisconnected;
        try
        {
            // WaitAsync lets the caller's token abandon a slow connect. The catch then unhooks and
            // disposes the half-opened connection, so it neither lingers nor raises ConnectionLost
            // later.
            await connection.ConnectAsync().AsTask().WaitAsync(cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            connection.ConnectionDisconnected -= OnDisconnected;
            await connection.DisposeAsync().ConfigureAwait(false);
            throw;
        }
        // The field is set only after a successful connect, so IsConnected and SubscribeAsync
        // never see a connection that failed to open.
        lock (_sync)
            _connection = connection;
    }

    public async Task DisconnectAsync()
    {
        NatsConnection? connection;
        INatsSub<byte[]>[] subscriptions;
        lock (_sync)
        {
            connection = _connection;
            _connection = null;
            // State is copied and cleared under the lock, and the awaited disposals run outside
            // it, since await is not allowed inside a lock statement.
            subscriptions = [.. _subscriptions];
            _subscriptions.Clear();
        }
        if (connection is null)
            return;
        // Unhooked first: a close asked for here is not a lost connection.
        connection.ConnectionDisconnected -= OnDisconnected;
        foreach (var subscription in subscriptions)
            await subscription.DisposeAsync().ConfigureAwait(false);
        await connection.DisposeAsync().ConfigureAwait(false);
    }

    public async Task SubscribeAsync(string subject, Func<string, ReadOnlyMemory<byte>, CancellationToken, Task> handler, CancellationToken cancellationToken = default)
    {
        // Subscriptions do not survive a reconnect, because ConnectAsync first disconnects and
        // clears the list, so callers must subscribe again.
        var connection = _connection ?? throw new InvalidOperationException("NATS is not connected.");
        var subscription = await connection.SubscribeCoreAsync<byte[]>(subject, cancellationToken: cancellationToken).ConfigureAwait(false);
        lock (_sync)
            _subscriptions.Add(subscription);
        // The pump runs detached, so SubscribeAsync returns once the subscription exists. Handlers
        // for one subscription run one at a time, and cancellation of the caller's token ends the
        // loop quietly.
        _ = Task.Run(async () =>
        {
            try
            {
                await foreach (var msg in subscription.Msgs.ReadAllAsync(cancellationToken).ConfigureAwait(false))
                    await handler(msg.Subject, msg.Data ?? [], cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }, CancellationToken.None);
    }

    public ValueTask DisposeAsync() => new(DisconnectAsync());

    private ValueTask OnDisconnected(object? sender, NatsEventArgs args)
    {
        ConnectionLost?.Invoke(this, EventArgs.Empty);
        return ValueTask.CompletedTask;
    }
}
