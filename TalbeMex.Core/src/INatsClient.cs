/*
 * Transport contract for a NATS connection: connect, publish raw bytes, subscribe with byte
 * handlers and, optionally, request/reply. NatsBus checks IsConnected and calls ConnectAsync
 * before it publishes or subscribes. Every subscribe returns an IAsyncDisposable handle. The
 * convenience overloads and the request/reply members have default bodies, so an implementer only
 * has to supply the core members.
 */
namespace TalbeMex.Core;

public interface INatsClient : IAsyncDisposable
{
    bool IsConnected { get; }

    Task ConnectAsync(CancellationToken cancellationToken = default);

    Task PublishAsync(string subject, ReadOnlyMemory<byte> payload, CancellationToken cancellationToken = default);

    Task<IAsyncDisposable> SubscribeAsync(
        string subject,
        Func<ReadOnlyMemory<byte>, CancellationToken, Task> handler,
        NatsSubscribeOptions options,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// In this handler form the first argument is the subject a message arrived on, which lets one
    /// handler tell apart the subjects that a wildcard subscription matches.
    /// </summary>
    Task<IAsyncDisposable> SubscribeAsync(
        string subject,
        Func<string, ReadOnlyMemory<byte>, CancellationToken, Task> handler,
        NatsSubscribeOptions options,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Without options, these overloads forward to the full form with NatsSubscribeOptions.Default.
    /// As default interface members they can be called only through an INatsClient-typed reference,
    /// unless the implementer declares them itself.
    /// </summary>
    Task<IAsyncDisposable> SubscribeAsync(
        string subject,
        Func<ReadOnlyMemory<byte>, CancellationToken, Task> handler,
        CancellationToken cancellationToken = default) =>
        SubscribeAsync(subject, handler, NatsSubscribeOptions.Default, cancellationToken);

    Task<IAsyncDisposable> SubscribeAsync(
        string subject,
        Func<string, ReadOnlyMemory<byte>, CancellationToken, Task> handler,
        CancellationToken cancellationToken = default) =>
        SubscribeAsync(subject, handler, NatsSubscribeOptions.Default, cancellationToken);

    /// <summary>
    /// Unless an implementation overrides it, this returns an already-faulted task, so the
    /// NotSupportedException surfaces when the task is awaited, not at the call.
    /// </summary>
    Task<ReadOnlyMemory<byte>?> RequestAsync(
        string subject,
        ReadOnlyMemory<byte> payload,
        TimeSpan timeout,
        CancellationToken cancellationToken = default) =>
        Task.FromException<ReadOnlyMemory<byte>?>(
            new NotSupportedException("NATS request/reply is not implemented by this client."));

    Task<IAsyncDisposable> SubscribeReplyAsync(
        string subject,
        Func<ReadOnlyMemory<byte>, CancellationToken, Task<ReadOnlyMemory<byte>>> handler,
        CancellationToken cancellationToken = default) =>
        SubscribeReplyAsync(subject, handler, null, cancellationToken);

    /// <summary>
    /// This has the same faulted-task default as RequestAsync; the shorter overload above forwards
    /// here with a null queue group.
    /// </summary>
    Task<IAsyncDisposable> SubscribeReplyAsync(
        string subject,
        Func<ReadOnlyMemory<byte>, CancellationToken, Task<ReadOnlyMemory<byte>>> handler,
        string? queueGroup,
        CancellationToken cancellationToken = default) =>
        Task.FromException<IAsyncDisposable>(
            new NotSupportedException("NATS request/reply is not implemented by this client."));
}
