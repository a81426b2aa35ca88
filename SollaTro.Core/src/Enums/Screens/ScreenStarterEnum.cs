/*
 * Screens in the starter container, from REGISTER 0 through TWOFACTOR 3.
 */
namespace SollaTro.Core.Enums.Screens;
public enum ScreenStarterEnum
{
    REGISTER,
    LOGIN,
    FORGOT_PASSWORD,
    TWOFACTOR
}
