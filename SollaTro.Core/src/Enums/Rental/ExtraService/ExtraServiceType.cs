/*
 * Extra-service kinds with explicit codes, from EXPAND_IMAGE_THRESHOLD 1 through REPORT_ISSUES 8.
 */
namespace SollaTro.Core.Enums.Rental.ExtraService;

public enum ExtraServiceType
{
    EXPAND_IMAGE_THRESHOLD = 1,
    EXPAND_STORAGE_THRESHOLD = 2,
    OPEN_PORT = 3,
    NVLINK = 4,
    PARSEC = 5,
    HARDWARE_CHANGE = 6,
    LICENSE = 7,
    REPORT_ISSUES = 8,
}
