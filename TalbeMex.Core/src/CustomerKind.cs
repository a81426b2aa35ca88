namespace TalbeMex.Core;

/// <summary>
/// Account kind.
/// </summary>
public enum CustomerKind
{
    Personal = 1,
    Business,
}
