/*
 * Setting keys, numbered from 0 upward in declaration order across three groups.
 */
namespace SollaTro.Core.Enums.Settings;

public enum SettingsEnum
{
    STARTUP_WITH_WINDOWS,
    AUTO_COLLAPSE_SIDEBAR_MENU,
    LIMIT_BANDWIDTH,
    LIMIT_BANDWIDTH_S3,
    SHOW_DETAILS_RENTAL_TYPE,
    AUTO_CONNECT_BEST_GATEWAY,
    NOTIFICATION_WHEN_ALL_TASK_COMPLETED,
    NOTIFICATION_WHEN_HAVE_NEW_VERSION,

    /// <summary>
    /// The second group starts at 8 with IMAGE_BOOTED.
    /// </summary>
    IMAGE_BOOTED,
    DEPOSIT_SUCCESS,
    BALANCE_CHANGE,
    ADVERTISEMENT,
    PROMOTION,

    /// <summary>
    /// The email group starts at 13.
    /// </summary>
    EMAIL_BILLING,
    EMAIL_MACHINE_STATUS,
    EMAIL_PROMOTION,
    EMAIL_ADVERTISEMENT,
}
