namespace SollaTro.App.Services.AppUpdate;

public interface ISelfUpdateService
{
    /// <summary>
    /// The outcome comes back as a SelfUpdateResult value, which has a Canceled case alongside the
    /// two failure cases.
    /// </summary>
    Task<SelfUpdateResult> DownloadAndInstallAsync(IProgress<SelfUpdateProgress> progress, CancellationToken cancellationToken = default);

    void CleanupStaleInstaller();
}

public enum SelfUpdateResult
{
    Success,
    DownloadFailed,
    InstallFailed,
    Canceled,
}

public enum SelfUpdateStage
{
    Downloading,
    Installing,
}
