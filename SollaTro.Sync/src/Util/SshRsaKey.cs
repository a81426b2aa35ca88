/*
 * Creates RSA key pairs and writes public keys in the OpenSSH one-line form. That form is the text
 * ssh-rsa, a space, then Base64 of a blob holding the key type, exponent and modulus. Each of the
 * three is stored as a 4-byte big-endian length followed by its bytes.
 */
using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace SollaTro.Sync.Util;

public static class SshRsaKey
{
    /// <returns>PEM private key (PKCS#1) and OpenSSH public key ("ssh-rsa AAAA...").</returns>
    public static (string PrivatePem, string PublicOpenSsh) Create()
    {
        using var rsa = RSA.Create(2048);
        var pem = rsa.ExportRSAPrivateKeyPem();
        var pub = ToOpenSsh(rsa);
        return (pem, pub);
    }

    public static string PublicFromPem(string pem)
    {
        using var rsa = RSA.Create();
        rsa.ImportFromPem(pem.AsSpan());
        return ToOpenSsh(rsa);
    }

    public static string ToOpenSsh(RSA rsa)
    {
        var p = rsa.ExportParameters(false);
        var blob = Concat(SshString("ssh-rsa"u8), MpInt(p.Exponent), MpInt(p.Modulus));
        return "ssh-rsa " + Convert.ToBase64String(blob);
    }

    private static byte[] MpInt(byte[] unsigned)
    {
        // SSH integers are signed, so a leading byte of 0x80 or more gets a 0x00 in front. A
        // 256-byte modulus starting with 0xC0 becomes 257 bytes, while exponent 01 00 01 stays 3
        // bytes.
        if (unsigned.Length > 0 && (unsigned[0] & 0x80) != 0)
        {
            var padded = new byte[unsigned.Length + 1];
            unsigned.CopyTo(padded, 1);
            unsigned = padded;
        }
        return SshString(unsigned);
    }

    private static byte[] SshString(ReadOnlySpan<byte> data)
    {
        var lenBuf = new byte[4];
        // For the key type the prefix is 00 00 00 07, followed by the seven ASCII bytes.
        BinaryPrimitives.WriteInt32BigEndian(lenBuf, data.Length);
        var all = new byte[4 + data.Length];
        lenBuf.CopyTo(all, 0);
        data.CopyTo(all.AsSpan(4));
        return all;
    }

    private static byte[] Concat(params byte[][] parts)
    {
        var len = 0;
        foreach (var part in parts) len += part.Length;
        var all = new byte[len];
        var offset = 0;
        foreach (var part in parts)
        {
            part.CopyTo(all, offset);
            offset += part.Length;
        }
        return all;
    }
}
