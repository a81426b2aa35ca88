namespace TalbeMex.Core.Attributes;

/// <summary>
/// Marks a subject whose messages are tracked for e-mail sending.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class NatsSubjectEmailTrackAttribute : Attribute
{
}
