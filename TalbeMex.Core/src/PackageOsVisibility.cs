/*
 * Builds, parses and writes the set of hidden operating-system keys, stored as a JSON string
 * array, and supplies the SQL to read that value and to check that its column exists.
 */
using System.Text.Json;

namespace TalbeMex.Core;

/// <summary>Pure helpers for Pos <c>RENTAL_SERVICE_PACK.HIDDEN_OS</c> (JSONB array of <c>"{osId}:{ver}"</c>).</summary>
public static class PackageOsVisibility
{
    /// <summary>Reads <c>HIDDEN_OS</c> via JSONB so it works whether the column exists yet or not.</summary>
    public const string HiddenSql =
        "SELECT to_jsonb(p)->>'HIDDEN_OS' FROM \"RENTAL_SERVICE_PACK\" p WHERE p.\"ID\"::text = @PackageId LIMIT 1";

    /// <summary>Whether the column exists.</summary>
    public const string ColumnExistsSql =
        """
        SELECT EXISTS (SELECT 1 FROM information_schema.columns
                       WHERE table_name = 'RENTAL_SERVICE_PACK' AND column_name = 'HIDDEN_OS')
        """;

    /// <summary>
    /// Key(3, " Win10 ") gives "3:win10", and a null version gives "3:".
    /// </summary>
    public static string Key(int operatingSystemId, string version) =>
        $"{operatingSystemId}:{(version ?? string.Empty).Trim().ToLowerInvariant()}";

    public static IReadOnlySet<string> Parse(string? json)
    {
        // Null, blank or malformed JSON, or JSON that is not an array of strings, gives an empty
        // set instead of an exception.
        if (string.IsNullOrWhiteSpace(json))
            return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        try
        {
            var list = JsonSerializer.Deserialize<List<string>>(json) ?? [];
            // Entries are trimmed but not lower-cased, so the ignore-case comparer is what lets
            // keys from Key match them.
            return list.Where(k => !string.IsNullOrWhiteSpace(k)).Select(k => k.Trim())
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
        }
        catch (JsonException)
        {
            return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The output is lower-cased, de-duplicated and sorted, so equal sets give the same text.
    /// </summary>
    public static string Serialize(IEnumerable<string> keys) =>
        JsonSerializer.Serialize(keys.Where(k => !string.IsNullOrWhiteSpace(k)).Select(k => k.Trim().ToLowerInvariant()).Distinct().OrderBy(k => k));
}
