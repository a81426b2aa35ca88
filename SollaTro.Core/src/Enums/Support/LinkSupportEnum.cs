/*
 * Support contact channels; EMAIL is 0, so it is the default.
 */
namespace SollaTro.Core.Enums.Support;

public enum LinkSupportEnum
{
    EMAIL,
    WHATSAPP,
    SKYPE,
    ZALO
}
