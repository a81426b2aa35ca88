/*
 * Client preferences with defaults set at construction. Sidebar collapse, update checks, light
 * mode, list view and both notification flags start true, Language starts as "en", and UploadLimit
 * and DownloadLimit start at 10. Every other flag starts false, and the S3 limits start at 0.
 */
namespace SollaTro.Core.Entity.Settings;

public class SettingsEntity
{
    public bool StartupWithWindows { get; set; }
    public bool RememberUser { get; set; }

    public bool ReadedInformationUpload { get; set; }

    public bool LanguageChosenByUser { get; set; }

    public bool AutoConnectBestGateway { get; set; }

    public bool AutoCollapseSidebarMenu { get; set; } = true;

    public bool GetNewVersion { get; set; } = true;

    public bool IsLightMode { get; set; } = true;

    public string Language { get; set; } = "en";

    public int UploadLimit { get; set; } = 10;

    public int DownloadLimit { get; set; } = 10;

    public bool IsListView { get; set; } = true;

    public bool NotificationWhenAllTaskCompleted { get; set; } = true;

    public bool NotificationWhenHaveNewVersion { get; set; } = true;

    public bool LimitBandwidth { get; set; }
    public bool LimitBandwidthS3 { get; set; }

    public int UploadLimitS3 { get; set; }
    
    public int DownloadLimitS3 { get; set; }
    
    /// <summary>
    /// Both dictionaries start empty rather than null and map string keys to a bool per key.
    /// </summary>
    public Dictionary<string, bool> DontShowGuideAgain { get; set; } = new();
    
    public Dictionary<string, bool> DontShowPromotionPopupAgain { get; set; } = new();
}
