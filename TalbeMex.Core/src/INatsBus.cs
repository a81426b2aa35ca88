namespace TalbeMex.Core;

/// <summary>
/// Typed publish/subscribe over NATS; payloads are JSON in the <see cref="NatsJson"/> format.
/// </summary>
public interface INatsBus
{
    Task PublishAsync<T>(string subject, T message, CancellationToken cancellationToken = default);

    Task<IAsyncDisposable> SubscribeAsync<T>(
        string subject,
        Func<T, CancellationToken, Task> handler,
        NatsSubscribeOptions? options = null,
        CancellationToken cancellationToken = default);

    Task<IAsyncDisposable> SubscribeAsync<T>(
        string subject,
        Func<string, T, CancellationToken, Task> handler,
        NatsSubscribeOptions? options = null,
        CancellationToken cancellationToken = default);
}
