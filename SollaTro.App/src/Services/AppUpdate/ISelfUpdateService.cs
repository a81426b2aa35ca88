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

/// <summary>One progress report: the stage, and the download's percent when its size is known.</summary>
public sealed record SelfUpdateProgress(SelfUpdateStage Stage, double? PercentComplete);
