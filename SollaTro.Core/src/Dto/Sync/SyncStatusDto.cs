/*
 * Drives a sync indicator: setting IsSyncing rewrites StatusText and StatusColor, each of which
 * raises a change notification. The result is orange with the localized syncing label while
 * IsSyncing is true, and green with the synced label otherwise.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.Core.Dto.Sync;

public class SyncStatusDto : ObservableObject
{
    /// <summary>
    /// Defaults mirror the not-syncing state, but as a fixed literal; the localized label replaces
    /// it only once IsSyncing is set.
    /// </summary>
    private string _statusText = "Synced";
    public string StatusText
    {
        get { return _statusText; }
        set
        {
            _statusText = value;
            OnPropertyChanged();
        }
    }

    private string _statusColor = "#4CB278";
    public string StatusColor
    {
        get { return _statusColor; }
        set
        {
            _statusColor = value;
            OnPropertyChanged();
        }
    }

    private bool _visibility = true;
    public bool IsVisible
    {
        get { return _visibility; }
        set
        {
            _visibility = value;
            OnPropertyChanged();
        }
    }
    
    private bool _isSyncing;
    public bool IsSyncing
    {
        get { return _isSyncing; }
        set
        {
            _isSyncing = value;
            OnPropertyChanged();
            Process();   
        }
    }

    private void Process()
    {
        if (IsSyncing)
        {
            StatusText = Localization.Get("SyncingLabel");
            StatusColor = "#ff9500";
        }
        else
        {
            StatusText = Localization.Get("SyncedLabel");
            StatusColor = "#4CB278";
        }
    }
}
