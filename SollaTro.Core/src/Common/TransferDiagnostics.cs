namespace SollaTro.Core.Common;

/// <summary>
/// Log chẩn đoán truyền tải, ghi qua AppLog và ra stderr.
/// Mặc định <b>tắt</b>. Bật: <c>TALBEMEX_TRANSFER_LOG=1|true|yes|on</c>.
/// </summary>
public static class TransferDiagnostics
{
    public const string EnvVariable = "TALBEMEX_TRANSFER_LOG";

    /// <summary>
    /// Read once at type load; changing the variable later has no effect.
    /// </summary>
    public static bool Enabled { get; } = ReadEnabled();

    private static bool ReadEnabled()
    {
        try
        {
            var v = System.Environment.GetEnvironmentVariable(EnvVariable);
            if (string.IsNullOrWhiteSpace(v))
            {
                return false;
            }

            v = v.Trim();
            // Matched after trimming; "1" is compared exactly, the words ignore case.
            return v == "1"
                   || v.Equals("true", StringComparison.OrdinalIgnoreCase)
                   || v.Equals("yes", StringComparison.OrdinalIgnoreCase)
                   || v.Equals("on", StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>Format: [transfer] [t7] message (stderr có thêm HH:mm:ss.fff ở đầu)</summary>
    public static void Log(Type source, string message)
    {
        if (!Enabled)
        {
            return;
        }

        var line = $"[transfer] [t{System.Environment.CurrentManagedThreadId}] {message}";
        AppLog.Info(source, line);
        try
        {
            // Console errors are ignored because stderr may be closed.
            System.Console.Error.WriteLine($"{System.DateTime.Now:HH:mm:ss.fff} {line}");
        }
        catch
        {
            /* ignore */
        }
    }

    /// <summary>Rút gọn id (8 ký tự đầu) cho log.</summary>
    public static string ShortId(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return "-";
        }

        // For example "abcdef123456" becomes "abcdef12"; an id of 8 or fewer characters is
        // returned as is.
        return id.Length > 8 ? id[..8] : id;
    }
}
