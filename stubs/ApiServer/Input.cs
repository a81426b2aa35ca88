// Part of the backend stand-in (see Program.cs): request fields from the JSON body or the query string,
// names matched in any casing (the client sends camelCase or PascalCase bodies, and GETs with a query).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer;

public sealed class Input(JsonObject? body, IQueryCollection query)
{
    public static async Task<Input> Read(HttpRequest req)
    {
        if (req.HttpContext.Items["input"] is Input cached) return cached;
        JsonObject? body = null;
        var text = await new StreamReader(req.Body).ReadToEndAsync();
        try
        {
            body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text) as JsonObject;
        }
        catch (JsonException)
        {
        }
        var input = new Input(body, req.Query);
        req.HttpContext.Items["input"] = input;
        return input;
    }

    public string? Str(string name)
    {
        var node = body?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        if (node is JsonValue value)
            return value.TryGetValue<string>(out var s) ? s : value.ToJsonString();
        var key = query.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
        return key is null ? null : query[key].ToString();
    }

    /// <summary>A body field as it stands (arrays, objects), or null.</summary>
    public JsonNode? Node(string name) => body?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

    public int? Int(string name) => int.TryParse(Str(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

    public decimal? Decimal(string name) => decimal.TryParse(Str(name), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : null;
}
