/*
 * Email send request: EventType and To must be set at creation; sender, language and raw
 * JsonElement template values may stay null.
 */
using System.Text.Json;

namespace TalbeMex.Core;

public sealed class EmailSendRequested
{
    public string? From { get; set; }
    public required string EventType { get; set; }
    public required string To { get; set; }
    public string? Language { get; set; }
    public IReadOnlyDictionary<string, JsonElement>? TemplateData { get; set; }
}
