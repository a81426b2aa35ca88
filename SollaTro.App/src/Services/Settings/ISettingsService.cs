using SollaTro.Core.Entity.Settings;

namespace SollaTro.App.Services.Settings;

/// <summary>
/// This instance's own settings store.
/// </summary>
public interface ISettingsService
{
    /// <summary>
    /// The single shared instance ViewModels consult and bind to. Mutate Current, then Save.
    /// </summary>
    SettingsEntity Current { get; }

    /// <summary>
    /// Persists Current. Changes made to Current are expected to be followed by this call.
    /// </summary>
    void Save();
}
