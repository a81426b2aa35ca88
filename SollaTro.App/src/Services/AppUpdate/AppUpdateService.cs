/*
 * Compares the release feed against this build's version and turns the feed's change logs into
 * list entries. Each call fetches the feed again. Entries whose version string fails
 * Version.TryParse are skipped when looking for the newest release.
 */
using System.Reflection;
using SollaTro.Core.Entity.Application;
using SollaTro.Core.Helper;

namespace SollaTro.App.Services.AppUpdate;

/// <summary>Reads the release feed through <see cref="AppUpdateHelper"/>.</summary>
public sealed class AppUpdateService : IAppUpdateService
{
    /// <summary>
    /// Falls back to 1.0.0 when there is no entry assembly or version, so a feed version such as
    /// 1.0.1 still counts as newer.
    /// </summary>
    public static Version CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0);

    public async Task<VersionInformation?> CheckForUpdateAsync()
    {
        var newest = (await AppUpdateHelper.FetchVersionsAsync())?
            .Where(v => Version.TryParse(v.Version, out _))
            .MaxBy(v => Version.Parse(v.Version));
        return newest is not null && Version.Parse(newest.Version) > CurrentVersion ? newest : null;
    }

    public async Task<IReadOnlyList<ChangeLogEntry>> GetChangeLogAsync()
    {
        var versions = await AppUpdateHelper.FetchVersionsAsync();
        // A null feed gives an empty list, and a change log without details gives an entry with no
        // changes.
        return versions?
            .Where(v => v.ChangeLog is not null)
            .OrderByDescending(v => v.ChangeLog.Released)
            .Select(v => new ChangeLogEntry(v.Version, v.ChangeLog.Released,
                (v.ChangeLog.Details ?? []).Select(d => d.Title).ToList()))
            .ToList() ?? [];
    }
}
