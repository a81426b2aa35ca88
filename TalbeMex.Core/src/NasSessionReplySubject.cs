/*
 * Builds reply subjects from UserSessionResultPrefix plus a correlation id, and checks that a
 * subject has that shape.
 */
namespace TalbeMex.Core;

public static class NasSessionReplySubject
{
    public static string For(string correlationId)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(correlationId);
        // The prefix ends with a dot, so the id becomes the final subject token; For("abc") gives
        // talbemex.user.session.result.abc.
        return $"{NatsSubjects.UserSessionResultPrefix}{correlationId}";
    }

    public static bool IsValid(string subject)
    {
        if (string.IsNullOrEmpty(subject) ||
            !subject.StartsWith(NatsSubjects.UserSessionResultPrefix, StringComparison.Ordinal))
        {
            return false;
        }

        var id = subject.AsSpan(NatsSubjects.UserSessionResultPrefix.Length);
        // A valid id is exactly 32 hex digits of either case, the shape of a Guid formatted with
        // "N". For accepts any non-blank id, so its output passes this check only for such ids.
        if (id.Length != 32)
        {
            return false;
        }

        foreach (var c in id)
        {
            if (!Uri.IsHexDigit(c))
            {
                return false;
            }
        }

        return true;
    }
}
