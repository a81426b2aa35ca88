/*
 * Seals single string values into prefixed text envelopes with AES-GCM and opens them again. The
 * key is the SHA-256 of the configured string, or of DefaultKey when none is set, so both ends
 * must resolve the same key text. Unseal lets callers pass sealed and plain values alike.
 */
using System.Security.Cryptography;
using System.Text;

namespace TalbeMex.Core;

/// <summary>
/// Opaque wire envelopes for secret JSON properties (NATS subjects).
/// </summary>
public static class NatsSecretBox
{
    public const string Prefix = "nbox.v1.";

    /// <summary>Default when no key is configured.</summary>
    public const string DefaultKey = "<nats-secret-box-key>";

    /// <summary>
    /// The key is trimmed before hashing, so " abc " and "abc" derive the same 32-byte AES key.
    /// </summary>
    public static string ResolveKey(string? configured) =>
        string.IsNullOrWhiteSpace(configured) ? DefaultKey : configured.Trim();

    public static bool IsSealed(string? value) =>
        !string.IsNullOrEmpty(value) && value.StartsWith(Prefix, StringComparison.Ordinal);

    public static string Seal(string plaintext, string? configuredKey = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(plaintext);
        var keyMaterial = SHA256.HashData(Encoding.UTF8.GetBytes(ResolveKey(configuredKey)));
        // A fresh 12-byte random nonce on each call makes sealing the same text twice give
        // different output; Open reads the nonce back from the first 12 bytes.
        var nonce = RandomNumberGenerator.GetBytes(12);
        var plain = Encoding.UTF8.GetBytes(plaintext);
        var cipher = new byte[plain.Length];
        var tag = new byte[16];
        using var aes = new AesGcm(keyMaterial, tagSizeInBytes: tag.Length);
        aes.Encrypt(nonce, plain, cipher, tag);
        // The layout is nonce, ciphertext, tag. For 5 plaintext bytes the blob is 12 + 5 + 16 = 33
        // bytes, which Base64 turns into 44 characters after the prefix.
        var blob = new byte[nonce.Length + cipher.Length + tag.Length];
        Buffer.BlockCopy(nonce, 0, blob, 0, nonce.Length);
        Buffer.BlockCopy(cipher, 0, blob, nonce.Length, cipher.Length);
        Buffer.BlockCopy(tag, 0, blob, nonce.Length + cipher.Length, tag.Length);
        return Prefix + Convert.ToBase64String(blob);
    }

    public static string Open(string sealedValue, string? configuredKey = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(sealedValue);
        if (!IsSealed(sealedValue))
        {
            throw new CryptographicException("NATS secret box prefix is missing.");
        }

        var raw = Convert.FromBase64String(sealedValue[Prefix.Length..]);
        // 28 bytes is the minimum: a nonce and a tag around empty ciphertext.
        if (raw.Length < 12 + 16)
        {
            throw new CryptographicException("NATS secret box payload is truncated.");
        }

        var nonce = raw.AsSpan(0, 12);
        var tag = raw.AsSpan(raw.Length - 16, 16);
        var cipher = raw.AsSpan(12, raw.Length - 12 - 16);
        var plain = new byte[cipher.Length];
        var keyMaterial = SHA256.HashData(Encoding.UTF8.GetBytes(ResolveKey(configuredKey)));
        using var aes = new AesGcm(keyMaterial, tagSizeInBytes: 16);
        // This throws a CryptographicException when the key differs or any byte was altered,
        // because the tag then fails to verify; invalid Base64 fails earlier with FormatException.
        aes.Decrypt(nonce, cipher, tag, plain);
        return Encoding.UTF8.GetString(plain);
    }

    /// <summary>Opens <c>nbox.v1.…</c> when present; otherwise returns the value unchanged.</summary>
    public static string Unseal(string? value, string? configuredKey = null)
    {
        if (string.IsNullOrEmpty(value) || !IsSealed(value))
        {
            // Null becomes an empty string; unprefixed text is returned as-is.
            return value ?? string.Empty;
        }

        return Open(value, configuredKey);
    }
}
