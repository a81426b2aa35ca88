using log4net;

namespace SollaTro.Core.Common;

/// <summary>
/// Wrapper mỏng quanh log4net.
/// Logger lấy từ repository đã cấu hình ở <see cref="LoggingBootstrap"/>.
/// </summary>
public static class AppLog
{
    /// <summary>
    /// A failure to log is swallowed so that logging never throws into the caller.
    /// </summary>
    public static void Error(Type? source, string message, Exception? ex = null)
    {
        try { Logger(source).Error(message, ex); } catch { /* không để log làm sập app */ }
    }

    public static void Info(Type? source, string message, Exception? ex = null)
    {
        try { Logger(source).Info(message, ex); } catch { }
    }

    public static void Warn(Type? source, string message, Exception? ex = null)
    {
        try { Logger(source).Warn(message, ex); } catch { }
    }

    private static ILog Logger(Type? source)
    {
        // A null source throws here; the callers' catch then swallows it and nothing is logged.
        return LogManager.GetLogger(Repository.Name, source!.FullName ?? source.Name);
    }

    /// <summary>
    /// Repository của assembly mà <see cref="LoggingBootstrap.Configure"/> đã cấu hình.
    /// </summary>
    private static readonly log4net.Repository.ILoggerRepository Repository =
        LogManager.GetRepository(typeof(LoggingBootstrap).Assembly);
}
