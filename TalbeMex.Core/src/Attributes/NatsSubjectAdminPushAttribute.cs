namespace TalbeMex.Core.Attributes;

/// <summary>
/// Marks a subject whose messages are also pushed to the admin console; Permission, when set, is
/// the admin permission a viewer needs to receive them.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class NatsSubjectAdminPushAttribute : Attribute
{
    public string? Permission { get; set; }
}
