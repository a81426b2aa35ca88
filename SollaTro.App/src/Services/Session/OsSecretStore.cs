/*
 * Stores named secrets with the operating system's protection. On Windows each value is
 * DPAPI-encrypted for the current user and written to a file per name. On macOS it goes to the
 * Keychain through the security tool, and on any other OS to the Secret Service through
 * secret-tool. Set, Get and Delete swallow every exception, so a failure shows up as false from
 * Set, null from Get and nothing from Delete. The command-line branches launch the tool through
 * Start without a shell. Run then waits for the exit code, and Capture also reads standard output.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace SollaTro.App.Services.Session;

/// <summary>
/// Per-OS protected secret storage:
///   * Windows — DPAPI (ProtectedData), blob in the app config secrets folder
///   * macOS   — Keychain (`security`)
///   * Linux   — Secret Service via libsecret (`secret-tool`)
/// </summary>
public sealed class OsSecretStore : ISecretStore
{
    /// <summary>
    /// Extra entropy passed to both Protect and Unprotect; a blob written with one value cannot be
    /// unprotected with another, so Get would then return null.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("talbeMexGPU.secret.v1");

    public bool Set(string name, string value)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                var blobPath = BlobPath(name);
                Directory.CreateDirectory(Path.GetDirectoryName(blobPath)!);
                // CurrentUser scope means only the same Windows user account can decrypt the blob.
                var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), Entropy, DataProtectionScope.CurrentUser);
                File.WriteAllBytes(blobPath, protectedBytes);
                return true;
            }
            if (OperatingSystem.IsMacOS())
            {
                // `security -i` reads one command a line into a 4096-byte buffer, so a secret that
                // would not fit on one line (the PEM of the SFTP device key) stays an argument.
                var command = $"add-generic-password -U -s talbeMexGPU -a {Quote(name)} -w {Quote(value)}";
                // The limit leaves room for the trailing newline inside the 4096-byte buffer and
                // counts UTF-8 bytes, not characters; a newline inside the value would split it
                // into two commands.
                if (!command.Contains('\n') && Encoding.UTF8.GetByteCount(command) < 4095)
                    return Run("security", new[] { "-i" }, stdin: command + "\n");
                return Run("security", new[] { "add-generic-password", "-U", "-s", "talbeMexGPU", "-a", name, "-w", value });
            }
            // Linux: Secret Service via libsecret
            return Run("secret-tool", new[] { "store", "--label=talbeMex GPU", "service", "talbemexgpu", "account", name }, stdin: value);
        }
        catch (Exception) { return false; }
    }

    public string? Get(string name)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                var blobPath = BlobPath(name);
                if (!File.Exists(blobPath)) return null;
                var protectedBytes = File.ReadAllBytes(blobPath);
                var raw = ProtectedData.Unprotect(protectedBytes, Entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(raw);
            }
            if (OperatingSystem.IsMacOS())
                return Capture("security", new[] { "find-generic-password", "-s", "talbeMexGPU", "-a", name, "-w" });
            return Capture("secret-tool", new[] { "lookup", "service", "talbemexgpu", "account", name });
        }
        catch (Exception) { return null; }
    }

    public void Delete(string name)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                var blobPath = BlobPath(name);
                if (File.Exists(blobPath)) File.Delete(blobPath);
                return;
            }
            if (OperatingSystem.IsMacOS())
                Run("security", new[] { "delete-generic-password", "-s", "talbeMexGPU", "-a", name });
            else
                Run("secret-tool", new[] { "clear", "service", "talbemexgpu", "account", name });
        }
        catch (Exception) { }
    }

    private static string BlobPath(string name)
    {
        // Hashing gives a fixed 64-character lowercase hex file name whatever characters the name
        // holds, so any name maps to a valid path.
        var safe = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(name))).ToLowerInvariant();
        return Path.Combine(Core.Common.AppPaths.GetConfigDirectory(), "secrets", safe + ".bin");
    }

    private static string Quote(string text) =>
        "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

    private static bool Run(string file, IEnumerable<string> arguments, string? stdin = null)
    {
        using var process = Start(file, arguments, stdin != null);
        if (stdin != null)
        {
            process.StandardInput.Write(stdin);
            // Closing standard input signals end of input, so the tool stops reading and can exit
            // before WaitForExit.
            process.StandardInput.Close();
        }
        process.WaitForExit();
        return process.ExitCode == 0;
    }

    private static string? Capture(string file, IEnumerable<string> arguments)
    {
        using var process = Start(file, arguments, redirectOut: true);
        var text = process.StandardOutput.ReadToEnd().Trim();
        process.WaitForExit();
        // A failed lookup and an empty output both become null, the same result as a missing
        // secret.
        return process.ExitCode == 0 && text.Length > 0 ? text : null;
    }

    private static Process Start(string file, IEnumerable<string> arguments, bool redirectIn = false, bool redirectOut = false)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = file,
            UseShellExecute = false,
            RedirectStandardInput = redirectIn,
            RedirectStandardOutput = redirectOut,
            RedirectStandardError = true,
            CreateNoWindow = true
        };
        foreach (var argument in arguments)
            startInfo.ArgumentList.Add(argument);
        var process = new Process
        {
            StartInfo = startInfo
        };
        process.Start();
        return process;
    }
}
