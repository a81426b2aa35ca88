namespace TalbeMex.Core;

/// <summary>
/// Guest OS family. Windows is 1 and Ubuntu is 2.
/// </summary>
public enum OperatingSystemKind
{
    Windows = 1,
    Ubuntu = 2,
}
