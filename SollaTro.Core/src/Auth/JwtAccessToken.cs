using System;
using System.Text;
using System.Text.Json;

namespace SollaTro.Core.Auth
{
    /// <summary>
    /// Reads the <c>exp</c> claim from a JWT access token without
    /// verifying the signature. Used purely to predict whether the
    /// stored token is still worth using.
    /// </summary>
    public static class JwtAccessToken
    {
        /// <summary>
        /// The token's UTC expiry, or <c>null</c> when the token is
        /// missing, malformed, or carries no usable <c>exp</c> claim.
        /// </summary>
        public static DateTimeOffset? ReadExpiry(string token)
        {
            // A blank token yields null, the same answer as a token that cannot be read.
            if (string.IsNullOrWhiteSpace(token))
                return null;

            // header.payload.signature -- we only need the payload.
            var parts = token.Split('.');
            // The payload is the second segment; a token with only a header gives null.
            if (parts.Length < 2)
                return null;

            // Every decode or parse failure falls through to null, so callers never see an
            // exception from a bad token.
            try
            {
                var bytes = Base64UrlDecode(parts[1]);
                using var doc = JsonDocument.Parse(Encoding.UTF8.GetString(bytes));

                // Only a numeric exp counts; a string exp gives null rather than a parse attempt.
                if (!doc.RootElement.TryGetProperty("exp", out var exp)
                    || exp.ValueKind != JsonValueKind.Number)
                    return null;

                // A non-integer exp makes GetInt64 throw, and that also ends in null.
                return DateTimeOffset.FromUnixTimeSeconds(exp.GetInt64());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes base64url, restoring the padding base64url drops.
        /// </summary>
        private static byte[] Base64UrlDecode(string input)
        {
            var base64 = input.Replace('-', '+').Replace('_', '/');

            // Base64url drops the padding. A remainder of 2 needs "==", e.g. length 6 becomes 8; a
            // remainder of 1 is never valid and throws below.
            switch (base64.Length % 4)
            {
                case 2: base64 += "=="; break;
                case 3: base64 += "="; break;
            }

            return Convert.FromBase64String(base64);
        }
    }
}
