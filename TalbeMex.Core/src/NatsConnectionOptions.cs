namespace TalbeMex.Core;

public sealed class NatsConnectionOptions
{
    public const string SectionName = "Nats";

    public string Url { get; set; } = "nats://127.0.0.1:4222";
    public string? Token { get; set; }
    public string? User { get; set; }
    public string? Password { get; set; }

    /// <summary>Shared secret for <c>nbox.v1.</c> envelopes in NATS JSON (per secret property).</summary>
    public string? SecretBoxKey { get; set; }

    public bool UseTls { get; set; }

    public bool TlsInsecureSkipVerify { get; set; }

    /// <summary>Durable/service identity segment; defaults to machine name.</summary>
    public string? InstanceId { get; set; }

    public string ConsumerPrefix { get; set; } = "talbemex";

    public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(10);

    public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(45);

    public TimeSpan ConnectRetryDelay { get; set; } = TimeSpan.FromSeconds(2);

    public TimeSpan ReconnectWaitMin { get; set; } = TimeSpan.FromSeconds(2);

    public TimeSpan ReconnectWaitMax { get; set; } = TimeSpan.FromSeconds(5);

    public bool EnsureStreams { get; set; }

    /// <summary>
    /// A blank or whitespace InstanceId falls back to Environment.MachineName; a non-blank value is
    /// returned untrimmed, so " node1 " stays " node1 ".
    /// </summary>
    public string ResolveInstanceId() =>
        string.IsNullOrWhiteSpace(InstanceId) ? Environment.MachineName : InstanceId;
}
