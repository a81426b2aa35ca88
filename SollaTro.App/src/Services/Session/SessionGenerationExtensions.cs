namespace SollaTro.App.Services.Session;

/// <summary>
/// Checks whether a captured session generation is still current.
/// </summary>
public static class SessionGenerationExtensions
{
    public static bool IsCurrent(this ISessionService session, long generation)
    {
        // A generation captured before the session changed no longer matches, so callers can drop
        // stale work.
        return session.Generation == generation;
    }
}
