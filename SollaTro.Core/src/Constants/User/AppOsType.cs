namespace SollaTro.Core.Constants.User;

/// <summary>
/// Platform the app reports with its version; positive values, 0 means "not supplied".
/// </summary>
public enum AppOsType
{
    Windows = 1,
    MacOsArmx64,
    LinuxSnap
}
