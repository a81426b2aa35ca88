using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace TalbeMex.Core;

/// <summary>Certificate the Portal signs downloaded <c>.rdp</c> files with; see <see cref="RdpFileSigner"/> for the format and the behaviour.</summary>
public sealed class RdpSigningOptions
{
	public const string SectionName = "RdpSigning";

	public bool Enabled { get; set; }

	/// <summary>Certificate chain, PEM: the client certificate first, then the intermediate certificates the client must be able to verify it with.</summary>
	public string CertificatePath { get; set; } = string.Empty;

	/// <summary>Private key, PEM.</summary>
	public string KeyPath { get; set; } = string.Empty;

	public string? KeyPassword { get; set; }
}

/// <summary>
/// Signs a downloaded remote-desktop file: every setting line the signature covers is listed in
/// <c>signscope:</c>, and a detached CMS (PKCS#7) over them, carrying the signer's intermediate
/// certificates, is wrapped in a small header and written in base64 in <c>signature:</c>.
/// The bytes signed are the UTF-16LE text of the covered lines and the <c>signscope</c> line,
/// trailing <c>"\r\n\0"</c> included; an RDP-signed file that fails its signature check makes the
/// client refuse to use it even though the same file unsigned would open.
/// </summary>
public sealed class RdpFileSigner
{
	/// <summary>Lines the RDP-signing signature covers, e.g. <c>PCB</c> and <c>Use Redirection Server Name</c> when issued.</summary>
	private static readonly string[] SignNames =
	[
		"Full Address", "Alternate Full Address", "PCB", "Use Redirection Server Name",
		"Server Port", "Negotiate Security Layer", "EnableCredSspSupport", "DisableConnectionSharing",
		"AutoReconnection Enabled", "GatewayHostname", "GatewayUsageMethod", "GatewayProfileUsageMethod",
		"GatewayCredentialsSource", "Support URL", "PromptCredentialOnce", "Require pre-authentication",
		"Pre-authentication server address", "Alternate Shell", "Shell Working Directory",
		"RemoteApplicationProgram", "RemoteApplicationExpandWorkingdir", "RemoteApplicationMode",
		"RemoteApplicationGuid", "RemoteApplicationName", "RemoteApplicationIcon", "RemoteApplicationFile",
		"RemoteApplicationFileExtensions", "RemoteApplicationCmdLine", "RemoteApplicationExpandCmdLine",
		"Prompt For Credentials", "Authentication Level", "AudioMode", "RedirectDrives", "RedirectPrinters",
		"RedirectCOMPorts", "RedirectSmartCards", "RedirectPOSDevices", "RedirectClipboard",
		"DevicesToRedirect", "DrivesToRedirect", "LoadBalanceInfo", "RedirectDirectX", "RDGIsKDCProxy",
		"KDCProxyName", "EventLogUploadAddress",
	];

	private readonly RdpSigningOptions _options;
	private readonly ILogger<RdpFileSigner> _logger;
	private readonly Lazy<CmsSigner?> _signer;

	public RdpFileSigner(IOptions<RdpSigningOptions> options, ILogger<RdpFileSigner> logger)
	{
		_options = options.Value;
		_logger = logger;
		_signer = new(LoadSigner);
	}

	/// <summary>The signed file as UTF-16LE with a BOM - or <paramref name="content" /> encoded as UTF-8, when signing is unavailable or fails.</summary>
	public byte[] ToFile(string content)
	{
		// Reading the Lazy value loads the certificate on first use only. A failed load is cached
		// as null, so a broken setup is logged once and never retried.
		var signer = _options.Enabled ? _signer.Value : null;
		if (signer is null) return Encoding.UTF8.GetBytes(content);

		try
		{
			return Encode(SignText(content, signer));
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Signing the .rdp file failed; it is downloaded unsigned");
			// Fallback output is UTF-8 with no BOM, so the unsigned file is a different encoding
			// from the signed one.
			return Encoding.UTF8.GetBytes(content);
		}
	}

	/// <summary>The signed text - or <paramref name="content" /> unchanged, when signing is unavailable or fails.</summary>
	public string ToText(string content)
	{
		var signer = _options.Enabled ? _signer.Value : null;
		if (signer is null) return content;

		try
		{
			return SignText(content, signer);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Signing the .rdp file failed; it is downloaded unsigned");
			return content;
		}
	}

	/// <summary>UTF-16LE with the byte-order mark - the encoding a remote-desktop-file can be signed in.</summary>
	public static byte[] Encode(string text)
	{
		var preamble = Encoding.Unicode.GetPreamble();
		var bytes = Encoding.Unicode.GetBytes(text);

		var output = new byte[preamble.Length + bytes.Length];
		preamble.CopyTo(output, 0);
		bytes.CopyTo(output, preamble.Length);

		return output;
	}

	/// <summary>
	/// Rewrites the lines the CMS will cover, so the set they are listed in is exactly the set being
	/// signed. Every other line is emitted first, in its original order.
	/// </summary>
	internal static string SignText(string content, CmsSigner signer)
	{
		var other = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		var otherOrder = new List<string>();

		// Splitting on '\n' and trimming each line also strips a trailing '\r', so CRLF and LF
		// inputs parse the same way.
		foreach (var raw in content.Split('\n'))
		{
			var line = raw.Trim();
			var separator = line.IndexOf(':');

			// A malformed or empty line is dropped - one the client could not have read either.
			if (separator <= 0) continue;

			var name = line[..separator];
			if (name.Equals("signscope", StringComparison.OrdinalIgnoreCase)
				|| name.Equals("signature", StringComparison.OrdinalIgnoreCase))
				continue;

			// For a duplicate name, the last line wins but the name keeps its first position.
			if (!other.ContainsKey(name))
				otherOrder.Add(name);
			// Names are matched without regard to case, and the stored line keeps its original
			// casing.
			other[name] = line;
		}

		// Signing without a full address throws, and the callers turn that into the unsigned
		// fallback.
		if (!other.TryGetValue("full address", out var fullAddress))
			throw new InvalidOperationException("The .rdp file has no 'full address'");

		if (!other.ContainsKey("alternate full address"))
		{
			// The suffix copies everything from the first ':' onward (type and value), so "full
			// address:s:host" gives "alternate full address:s:host".
			other["alternate full address"] = "alternate full address" + fullAddress[fullAddress.IndexOf(':')..];
			otherOrder.Add("alternate full address");
		}

		// The scope follows the order of SignNames rather than the order in the file. The client
		// recomputes the signed bytes in scope order, so the two must agree.
		var signed = SignNames.Where(other.ContainsKey).ToList();
		var signedLines = signed.Select(n => other[n]).ToList();
		var signScopeLine = $"signscope:s:{string.Join(",", signed)}";

		var cms = new SignedCms(new ContentInfo(Encoding.Unicode.GetBytes(
			string.Join("\r\n", signedLines) + "\r\n" + signScopeLine + "\r\n\0")), detached: true);
		cms.ComputeSignature(signer, silent: true);

		var cmsBytes = cms.Encode();
		// The 12-byte header is three little-endian 32-bit fields, with the CMS length in the
		// third, followed by the CMS bytes.
		var blob = new byte[12 + cmsBytes.Length];
		BinaryPrimitives.WriteUInt32LittleEndian(blob, 0x00010001);
		BinaryPrimitives.WriteUInt32LittleEndian(blob.AsSpan(4), 1);
		BinaryPrimitives.WriteUInt32LittleEndian(blob.AsSpan(8), (uint)cmsBytes.Length);
		cmsBytes.CopyTo(blob, 12);

		var output = new StringBuilder();
		// Lines the signature covers are left out here and written afterwards, so each one appears
		// exactly once.
		foreach (var name in otherOrder.Where(n => !signed.Contains(n, StringComparer.OrdinalIgnoreCase)))
			output.Append(other[name]).Append("\r\n");
		foreach (var line in signedLines)
			output.Append(line).Append("\r\n");
		output.Append(signScopeLine).Append("\r\n");
		// The signature line must come after signscope, and nothing may follow it that the scope
		// lists.
		output.Append("signature:s:").Append(Convert.ToBase64String(blob)).Append("\r\n");

		return output.ToString();
	}

	/// <summary>
	/// The signer: the certificate's own intermediates go in the message so the client can build
	/// their chain to a root it already trusts. SHA-256.
	/// </summary>
	internal static CmsSigner CreateSigner(X509Certificate2 certificate,
		X509Certificate2Collection? intermediates = null)
	{
		// SHA-256. EndCertOnly embeds only the signing certificate, and the intermediates are
		// added explicitly below.
		var signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate)
		{
			DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"),
			IncludeOption = X509IncludeOption.EndCertOnly,
		};

		if (intermediates is { Count: > 0 })
			signer.Certificates.AddRange(intermediates);

		return signer;
	}

	private CmsSigner? LoadSigner()
	{
		try
		{
			// The disposable PEM-loaded instance is used only to export it; the PFX copy is the
			// one kept for signing.
			using var pem = string.IsNullOrEmpty(_options.KeyPassword)
				? X509Certificate2.CreateFromPemFile(_options.CertificatePath, _options.KeyPath)
				: X509Certificate2.CreateFromEncryptedPemFile(_options.CertificatePath,
					_options.KeyPassword.AsSpan(), _options.KeyPath);

			// Re-imported from PFX so the key can be used for signing.
			var certificate = new X509Certificate2(pem.Export(X509ContentType.Pfx));

			// CreateFromPemFile keeps the first CERTIFICATE block of the file (the client's own)
			// and drops the intermediates - and a signer with no intermediates is refused by
			// clients that build the chain up to a non-public root.
			var chain = new X509Certificate2Collection();
			chain.ImportFromPemFile(_options.CertificatePath);
			var intermediates = new X509Certificate2Collection(
				chain.Where(c => c.Thumbprint != certificate.Thumbprint).ToArray());

			_logger.LogInformation("Signing .rdp files as {Subject} (expires {NotAfter:u})",
				certificate.Subject, certificate.NotAfter.ToUniversalTime());

			return CreateSigner(certificate, intermediates);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "RDP signing certificate {Certificate} / key {Key} could not be loaded; .rdp files are downloaded unsigned",
				_options.CertificatePath, _options.KeyPath);

			return null;
		}
	}
}
