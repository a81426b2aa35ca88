/*
 * Typed JSON layer over INatsClient. Messages are serialized with NatsJson before publishing and
 * deserialized before a typed handler runs. Both publish and subscribe connect lazily when the
 * client reports it is not connected. The payload-only subscribe overload wraps its handler and
 * delegates to the subject-aware one.
 */
namespace TalbeMex.Core;

public sealed class NatsBus : INatsBus
{
    private readonly INatsClient _client;

    public NatsBus(INatsClient client)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
    }

    public async Task PublishAsync<T>(string subject, T message, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(subject);

        if (!_client.IsConnected)
        {
            await _client.ConnectAsync(cancellationToken).ConfigureAwait(false);
        }

        var payload = NatsJson.Serialize(message);
        await _client.PublishAsync(subject, payload, cancellationToken).ConfigureAwait(false);
    }

    public Task<IAsyncDisposable> SubscribeAsync<T>(
        string subject,
        Func<T, CancellationToken, Task> handler,
        NatsSubscribeOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        // The null check has to happen here: the wrapping lambda is never null, so the check in
        // the other overload cannot catch a null handler.
        ArgumentNullException.ThrowIfNull(handler);

        return SubscribeAsync<T>(
            subject,
            (_, message, ct) => handler(message, ct),
            options,
            cancellationToken);
    }

    public async Task<IAsyncDisposable> SubscribeAsync<T>(
        string subject,
        Func<string, T, CancellationToken, Task> handler,
        NatsSubscribeOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(subject);
        ArgumentNullException.ThrowIfNull(handler);

        if (!_client.IsConnected)
        {
            await _client.ConnectAsync(cancellationToken).ConfigureAwait(false);
        }

        async Task RawHandler(string msgSubject, ReadOnlyMemory<byte> payload, CancellationToken ct)
        {
            // A malformed payload throws JsonException out of RawHandler before the typed handler
            // runs.
            var message = NatsJson.Deserialize<T>(payload);
            // An empty payload or a JSON null yields null and is dropped without calling the
            // handler. For a value-type T, an empty payload instead arrives as default, such as 0.
            if (message is null)
            {
                return;
            }

            await handler(msgSubject, message, ct).ConfigureAwait(false);
        }

        var opts = options ?? NatsSubscribeOptions.Default;
        var subscription = await _client
            .SubscribeAsync(subject, RawHandler, opts, cancellationToken)
            .ConfigureAwait(false);

        return subscription;
    }
}
