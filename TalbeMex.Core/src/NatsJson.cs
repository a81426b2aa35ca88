/*
 * Shared camelCase JSON settings, with helpers that serialize to bytes or to a string and
 * deserialize NATS payloads.
 */
using System.Text.Json;

namespace TalbeMex.Core;

public static class NatsJson
{
    public static readonly JsonSerializerOptions Options = UtcJson.Create(JsonNamingPolicy.CamelCase);

    public static byte[] Serialize<T>(T value)
    {
        return JsonSerializer.SerializeToUtf8Bytes(value, Options);
    }

    public static string SerializeToString<T>(T value)
    {
        return JsonSerializer.Serialize(value, Options);
    }

    public static T? Deserialize<T>(ReadOnlyMemory<byte> payload)
    {
        // An empty payload returns default without parsing; malformed non-empty JSON still throws
        // JsonException.
        if (payload.Length == 0)
        {
            return default;
        }

        return JsonSerializer.Deserialize<T>(payload.Span, Options);
    }
}
