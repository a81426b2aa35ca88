/*
 * Declares three enums that name session outcomes: startup screen, keep status and token refresh
 * action.
 */
namespace SollaTro.Core.Auth;

public enum SessionStartupAction
{
    Login,
    Main,
    MainOffline
}

public enum SessionKeepResult
{
    Ready,
    Offline,
    Invalid
}

public enum SessionTokenRefreshAction
{
    Wait,
    RefreshNow,
    SignOut
}
