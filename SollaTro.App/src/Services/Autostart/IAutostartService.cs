namespace SollaTro.App.Services.Autostart;

/// <summary>
/// Manages whether the app launches automatically when the operating system starts.
/// Implementations are platform-specific; inject the right one via DI.
/// </summary>
public interface IAutostartService
{
    /// <summary>
    /// Enables or disables launch-on-startup for the current user.
    /// Returns <see langword="true"/> if the requested state is now in effect,
    /// or <see langword="false"/> if the registration attempt failed.
    /// </summary>
    bool SetEnabled(bool enabled);
}
