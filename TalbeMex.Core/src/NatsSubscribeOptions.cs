namespace TalbeMex.Core;

/// <summary>
/// Default is one shared instance, and init-only properties keep it unchanged. MaxInFlight defaults
/// to 1, so JetStream handlers run one at a time unless it is raised.
/// </summary>
public sealed class NatsSubscribeOptions
{
    public static NatsSubscribeOptions Default { get; } = new();

    /// <summary>When set, only one consumer per group receives each message.</summary>
    public string? QueueGroup { get; init; }

    /// <summary>Maximum concurrent handler executions for JetStream consumers.</summary>
    public int MaxInFlight { get; init; } = 1;

    /// <summary>Stable durable name for replay with a fresh client instance (temporal gating).</summary>
    public string? DurableName { get; init; }

    /// <summary>Override consumer ack wait (e.g. long web proxy calls).</summary>
    public TimeSpan? AckWait { get; init; }

    /// <summary>Raise max ack pending for long-running consumers (e.g. web proxy).</summary>
    public int? MaxAckPending { get; init; }

    /// <summary>Ack before invoking the handler (long-running proxy calls).</summary>
    public bool AckBeforeHandler { get; init; }

    /// <summary>Live fanout without JetStream persistence (e.g. 1s heartbeats).</summary>
    public bool UseCoreNats { get; init; }

    /// <summary>Include retained JetStream history when subscribing with a new <see cref="DurableName"/>.</summary>
    public bool ReplayRetained { get; init; }
}
