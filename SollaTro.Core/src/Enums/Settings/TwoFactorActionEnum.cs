/*
 * Two-factor actions: ENABLE 0, DISABLE 1 and LOGIN 2.
 */
namespace SollaTro.Core.Enums.Settings;
public enum TwoFactorActionEnum
{
    ENABLE,
    DISABLE,
    LOGIN
}
