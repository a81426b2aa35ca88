/*
 * Loads settings JSON from the SQLite save-info store once, at construction. Missing, empty or
 * null-deserializing JSON yields a default entity. Callers change Current in place and then call
 * Save to persist it.
 */
using SollaTro.Core.Entity.Settings;
using SollaTro.Sync.Provider;
using Newtonsoft.Json;

namespace SollaTro.App.Services.Settings;

public sealed class SettingsService : ISettingsService
{
    private readonly SqliteSaveInfoProvider _saveInfoProvider;

    public SettingsService(string? saveInfoDbPath = null)
    {
        _saveInfoProvider = new SqliteSaveInfoProvider(saveInfoDbPath);
        var json = _saveInfoProvider.GetSaveInfo()?.Json;
        Current = !string.IsNullOrEmpty(json)
            ? JsonConvert.DeserializeObject<SettingsEntity>(json!) ?? new SettingsEntity()
            : new SettingsEntity();
    }

    public SettingsEntity Current { get; }

    public void Save()
    {
        // The whole entity is serialized again, so every change made to Current is written
        // together.
        _saveInfoProvider.SaveInfo(JsonConvert.SerializeObject(Current));
    }
}
