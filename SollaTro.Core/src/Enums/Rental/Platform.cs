/*
 * Client platforms numbered from 1, from IOS through DESKTOP_APP 4.
 */
namespace SollaTro.Core.Enums.Rental;
public enum Platform
{
    IOS = 1,
    ANDROID,
    WEB_APP,
    DESKTOP_APP
}
