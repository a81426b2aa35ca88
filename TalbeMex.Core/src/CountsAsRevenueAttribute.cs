/*
 * Declares an empty marker attribute that only fields can carry.
 */
namespace TalbeMex.Core;

/// <summary>
/// At most once per field; carries no data of its own.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class CountsAsRevenueAttribute : Attribute
{
}
