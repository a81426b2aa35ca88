/*
 * Check states; CHECKING is 0, so a new value starts there.
 */
namespace SollaTro.Core.Enums.SupportPanel;

public enum CheckingStatusEnum
{
    CHECKING,
    OK,
    ERROR
}
