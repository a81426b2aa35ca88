using SollaTro.Core.Entity.Application;

namespace SollaTro.App.Services.AppUpdate;

/// <summary>One released version's notes, as the update settings tab lists them.</summary>
public sealed record ChangeLogEntry(string Version, DateTime Date, IReadOnlyList<string> Changes);

public interface IAppUpdateService
{
    /// <summary>The newest released version when it is newer than this build, else null.</summary>
    Task<VersionInformation?> CheckForUpdateAsync();

    /// <summary>The release notes of the feed, newest first; empty when the feed can't be read.</summary>
    Task<IReadOnlyList<ChangeLogEntry>> GetChangeLogAsync();
}
