namespace TalbeMex.Core;

/// <summary>
/// The current time, so that time-driven code can be run against a fixed clock.
/// </summary>
public interface IClock
{
    DateTimeOffset UtcNow { get; }
}
