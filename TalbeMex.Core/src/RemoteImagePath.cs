using System.Net;
using System.Text.RegularExpressions;

namespace TalbeMex.Core;

/// <summary>
/// Where a machine's remote disk image is read from. The node owns these files, and the path is
/// forwarded to it as <c>DiskFile</c>; a UNC path is a Windows file server that only the node
/// reaches.
/// </summary>
public static class RemoteImagePath
{
	/// <summary>
	/// The pattern allows octets up to 999, and IPAddress.TryParse in IpV4 discards those matches.
	/// </summary>
	private static readonly Regex IpV4Pattern =
		new(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b", RegexOptions.Compiled | RegexOptions.CultureInvariant);

	/// <summary>UNC: <c>\\host\share\file</c> - the Windows node's file server.</summary>
	public static bool IsUnc(string? path) =>
		!string.IsNullOrWhiteSpace(path)
		&& (path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal));

	/// <summary>
	/// Readable only on the node itself: UNC always, and a drive letter when this process does not
	/// run on Windows, where <c>C:\games\disk.vhd</c> would read as a relative name and find nothing.
	/// </summary>
	public static bool IsAgentOnly(string? path) =>
		!string.IsNullOrWhiteSpace(path) && (IsUnc(path) || (!OperatingSystem.IsWindows() && IsDriveLetter(path)));

	/// <summary>What the Windows side is ready to use: UNC or a drive letter.</summary>
	public static bool IsWindowsCatalogPath(string? path) =>
		!string.IsNullOrWhiteSpace(path) && (IsUnc(path) || IsDriveLetter(path));

	/// <summary>Whether the path begins with a drive letter, e.g. <c>C:\</c> or <c>c:/</c>.</summary>
	private static bool IsDriveLetter(string path) =>
		path.Length >= 3 && char.IsAsciiLetter(path[0]) && path[1] == ':' && (path[2] == '\\' || path[2] == '/');

	/// <summary>The first IPv4 address that appears in the path, if any.</summary>
	public static string? IpV4(string? path)
	{
		if (string.IsNullOrWhiteSpace(path)) return null;

		var match = IpV4Pattern.Match(path);
		// Only the first match is checked. If it is invalid, the result is null even when a later
		// address in the path is valid.
		return match.Success && IPAddress.TryParse(match.Value, out _) ? match.Value : null;
	}
}
