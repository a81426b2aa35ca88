namespace TalbeMex.Core;

/// <summary>
/// Pushed when a user's balance changed; the desktop reloads the balance itself.
/// </summary>
public sealed class DesktopBalanceChanged
{
    public string? UserId { get; init; }
}
