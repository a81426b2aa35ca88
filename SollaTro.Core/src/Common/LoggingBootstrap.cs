using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace SollaTro.Core.Common;

/// <summary>
/// Cấu hình log4net bằng code.
/// Ghi log ra file sollatro.log (rolling, 5MB x 5):
///   - Thư mục dữ liệu của người dùng (<see cref="AppPaths.GetLogDirectory"/>), luôn ghi được.
///   - Thư mục logs cạnh ứng dụng (trừ khi chạy trong .app macOS).
/// Gọi <see cref="Configure"/> sớm nhất có thể (trước mọi AppLog call).
/// </summary>
public static class LoggingBootstrap
{
    private static readonly object Gate = new();
    private static bool _configured;

    public static string? CurrentLogFilePath { get; private set; }

    /// <summary>Bản log trong thư mục logs cạnh ứng dụng; null với .app macOS hoặc khi không ghi được.</summary>
    public static string? LocalLogFilePath { get; private set; }

    /// <summary>Bản log trong thư mục user-data (luôn ghi được).</summary>
    public static string? DataLogFilePath { get; private set; }

    /// <summary>Cấu hình log (một lần) và trả về path file log đang dùng, null nếu lỗi.</summary>
    public static string? Configure()
    {
        // The lock and flag make the setup run once even when several threads call it.
        lock (Gate)
        {
            if (_configured)
            {
                return CurrentLogFilePath;
            }
            // The flag is set before the try, so a failed setup is not retried; later calls return
            // null from CurrentLogFilePath.
            _configured = true;

            try
            {
                var layout = new PatternLayout("%date{yyyy-MM-dd HH:mm:ss.fff} [%thread] %-5level %logger - %message%newline%exception");
                layout.ActivateOptions();

                var repository = (Hierarchy)LogManager.GetRepository(typeof(LoggingBootstrap).Assembly);
                // Debug messages are dropped below Info.
                repository.Root.Level = Level.Info;

                // (1) Thư mục user-data — luôn có quyền ghi.
                var dataLogDir = AppPaths.GetLogDirectory();
                Directory.CreateDirectory(dataLogDir);
                var dataLogFile = Path.Combine(dataLogDir, "sollatro.log");
                repository.Root.AddAppender(CreateRollingFile(dataLogFile, layout));

                // (2) Thư mục logs cạnh ứng dụng. Bỏ qua với .app macOS (Contents/MacOS).
                string? localLogFile = null;
                // Inside a macOS .app bundle the logs folder next to the binary is skipped.
                if (!IsSealedMacAppBundle())
                {
                    // A failure here only loses the local copy; the data log is already attached.
                    try
                    {
                        var localLogDir = Path.Combine(AppContext.BaseDirectory, "logs");
                        Directory.CreateDirectory(localLogDir);
                        localLogFile = Path.Combine(localLogDir, "sollatro.log");
                        // Avoids two appenders on one file when the base directory equals the data
                        // log folder.
                        if (!string.Equals(localLogFile, dataLogFile, StringComparison.OrdinalIgnoreCase))
                        {
                            repository.Root.AddAppender(CreateRollingFile(localLogFile, layout));
                        }
                    }
                    catch { /* bỏ qua — log ở thư mục data vẫn chạy */ }
                }

                repository.Configured = true;
                // The local file is preferred when it exists, even though both get written.
                CurrentLogFilePath = localLogFile ?? dataLogFile;
                LocalLogFilePath = localLogFile;
                DataLogFilePath = dataLogFile;

                var diag = LogManager.GetLogger(typeof(LoggingBootstrap).Assembly, typeof(LoggingBootstrap).FullName);
                diag.Info($"Logging ready. local={LocalLogFilePath ?? "-"} data={DataLogFilePath}");

                return CurrentLogFilePath;
            }
            catch
            {
                return null;
            }
        }
    }

    private static bool IsSealedMacAppBundle()
    {
        if (!OperatingSystem.IsMacOS())
        {
            return false;
        }

        // Backslashes are normalised so the bundle check works on any path form.
        var b = AppContext.BaseDirectory.Replace('\\', '/');
        return b.Contains(".app/Contents/MacOS", StringComparison.OrdinalIgnoreCase);
    }

    private static RollingFileAppender CreateRollingFile(string filePath, PatternLayout layout)
    {
        // Rolls at 5MB and keeps 5 backups, so each location holds at most about 30MB. MinimalLock
        // lets other processes open the file between writes.
        var appender = new RollingFileAppender
        {
            Name = $"file:{filePath}",
            File = filePath,
            AppendToFile = true,
            RollingStyle = RollingFileAppender.RollingMode.Size,
            MaximumFileSize = "5MB",
            MaxSizeRollBackups = 5,
            StaticLogFileName = true,
            LockingModel = new FileAppender.MinimalLock(),
            Layout = layout
        };
        appender.ActivateOptions();
        return appender;
    }
}
