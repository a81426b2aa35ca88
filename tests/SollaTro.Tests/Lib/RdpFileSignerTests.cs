/*
 * Checks RdpFileSigner against a throwaway self-signed certificate. ToText reorders the .rdp
 * settings and adds an alternate full address, a signscope line and a signature line. The test
 * rebuilds the signed bytes to verify the CMS blob, and ToFile writes the same text as UTF-16 with
 * a byte order mark. With no full address, with signing disabled, or with the PEM files missing,
 * the content comes back unchanged.
 */
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public sealed class RdpFileSignerTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own temporary folder for the PEM files, deleted with its
    /// contents in Dispose.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("rdp-sign-").FullName;

    public void Dispose() => Directory.Delete(_dir, recursive: true);

    private RdpFileSigner Signer(bool enabled = true)
    {
        // A fresh 2048-bit RSA key and a certificate valid from yesterday to tomorrow are written
        // as PEM files, so the signer loads them from disk through its options.
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=SollaTro test signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var certPath = Path.Combine(_dir, "cert.pem");
        var keyPath = Path.Combine(_dir, "key.pem");
        File.WriteAllText(certPath, cert.ExportCertificatePem());
        File.WriteAllText(keyPath, key.ExportPkcs8PrivateKeyPem());
        var options = new RdpSigningOptions { Enabled = enabled, CertificatePath = certPath, KeyPath = keyPath };
        return new RdpFileSigner(Options.Create(options), NullLogger<RdpFileSigner>.Instance);
    }

    [Fact]
    public void RdpFileIsSignedOverItsScopeWithAVerifiableSignature()
    {
        const string content = "screen mode id:i:2\nfull address:s:host.test:3390\nusername:s:ann\nprompt for credentials:i:0\n";

        var signer = Signer();
        var text = signer.ToText(content);

        // Output lines end in CRLF even though the input used LF, and the last line is the
        // signature.
        var lines = text.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(["screen mode id:i:2", "username:s:ann", "full address:s:host.test:3390",
            "alternate full address:s:host.test:3390", "prompt for credentials:i:0",
            "signscope:s:Full Address,Alternate Full Address,Prompt For Credentials"], lines[..^1]);

        var blob = Convert.FromBase64String(lines[^1]["signature:s:".Length..]);
        // The decoded blob starts with a 12-byte header. Its 32-bit little-endian value at offset
        // 8 is the length of the CMS data that follows.
        var length = (int)BinaryPrimitives.ReadUInt32LittleEndian(blob.AsSpan(8));
        Assert.Equal(blob.Length - 12, length);
        // The signature covers the scoped lines, from full address through signscope, joined by
        // CRLF with a trailing CRLF and a NUL, encoded as UTF-16LE. verifySignatureOnly skips
        // chain building, which a self-signed certificate would not pass.
        var signedBytes = Encoding.Unicode.GetBytes(string.Join("\r\n", lines[2..^1]) + "\r\n\0");
        var cms = new SignedCms(new ContentInfo(signedBytes), detached: true);
        cms.Decode(blob.AsSpan(12).ToArray());
        cms.CheckSignature(verifySignatureOnly: true);
        Assert.Equal("CN=SollaTro test signer", cms.SignerInfos[0].Certificate!.Subject);

        var file = signer.ToFile(content);
        // 0xFF 0xFE is the UTF-16 little-endian byte order mark.
        Assert.Equal([0xFF, 0xFE], file[..2]);
        Assert.Contains("\r\nsignature:s:", Encoding.Unicode.GetString(file, 2, file.Length - 2));
    }

    [Fact]
    public void RdpFileStaysUnsignedWhenSigningIsOffOrImpossible()
    {
        const string noAddress = "username:s:ann\n";

        var signer = Signer();
        Assert.Equal(noAddress, signer.ToText(noAddress));
        // Unsigned output is written as plain UTF-8 bytes with no byte order mark.
        Assert.Equal(Encoding.UTF8.GetBytes(noAddress), signer.ToFile(noAddress));
        Assert.Equal("full address:s:h\n", Signer(enabled: false).ToText("full address:s:h\n"));

        var missing = new RdpFileSigner(Options.Create(new RdpSigningOptions { Enabled = true, CertificatePath = "/nonexistent.pem", KeyPath = "/nonexistent.key" }),
            NullLogger<RdpFileSigner>.Instance);
        Assert.Equal("full address:s:h\n", missing.ToText("full address:s:h\n"));
    }
}
