namespace TalbeMex.Core;

/// <summary>
/// Client platform.
/// </summary>
public enum ClientPlatform
{
    Ios = 1,
    Android,
    WebApp,
    DesktopApp,
}
