namespace TalbeMex.Core;

/// <summary>
/// Operating system of the desktop sync app.
/// </summary>
public enum AppOsType
{
    Windows = 1,
    Mac,
    Linux,
}
