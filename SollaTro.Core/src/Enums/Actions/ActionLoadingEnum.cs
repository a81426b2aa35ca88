/*
 * Action codes with explicit values 0 through 37. After the first block, blank lines group them
 * into snapshot, payment, settings, details, info and staking sets.
 */
namespace SollaTro.Core.Enums.Actions;

public enum ActionLoadingEnum
{
    UPLOAD = 0,
    DOWNLOAD = 1,
    DELETE = 2,
    CHECK_TASKS_PROCESSING = 3,
    APPLY_COUPON = 4,
    SEND_REQUEST_EXTRA_SERVICE = 5,
    CONFIRM_CREATE_MACHINE = 6,
    CONNECT_RDP_MACHINE = 7,
    SAVE_SETTINGS_MACHINE = 8,
    REMOVE_MACHINE = 9,
    BOOT_MACHINE =10,
    SCHEDULER_MACHINE = 11,
    DEACTIVE_MACHINE = 12,
    RENEWAL_FIXED_RENTAL = 13,
    CHANGE_PACKAGE = 14,
    CLONE_MACHINE = 15,
    SNAPSHOT_MACHINE = 16,
    SHUTDOWN_MACHINE = 17,
    RESET_MACHINE = 18,
    RATING_MACHINE = 19,
    
    /// <summary>
    /// These snapshot codes are distinct from SNAPSHOT_MACHINE, which is 16.
    /// </summary>
    CREATE_SNAPSHOT_MACHINE = 20,
    MODIFY_SNAPSHOT_MACHINE = 21,
    REMOVE_SNAPSHOT_MACHINE = 22,
    
    RECHARGE = 23,
    DOWNLOAD_INVOICE = 24,
    SEND_REQUEST_INVOICE_VAT = 25,
    
    CHANGE_INVOICE_BILLING_SETTINGS = 26,
    CHANGE_PROFILE_SETTINGS = 27,
    CHANGE_PASSWORD = 28,
    ACTIVATE_SOFTWARE_LICENSE = 29,
    
    MACHINE_DETAILS = 30,
    USER_DETAILS = 31,
    
    CHECK_USER_OR_MACHINE = 32,
    
    GET_JSON_INFO = 33,
    FORWARDING = 34,
    SAVE_INFO = 35,
    
    /// <summary>
    /// The values run contiguously from 0, so adding a member at the end with the next number
    /// leaves the existing numbers unchanged.
    /// </summary>
    STAKING_POINT =36,
    UN_STAKING_POINT =37,
    
    
}
