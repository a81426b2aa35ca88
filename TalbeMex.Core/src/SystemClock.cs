namespace TalbeMex.Core;

/// <summary>
/// The machine's own clock.
/// </summary>
public sealed class SystemClock : IClock
{
    public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
}
