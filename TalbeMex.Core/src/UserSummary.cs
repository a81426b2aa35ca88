/*
 * Declares the immutable account projection that Account.ToSummary produces.
 */
namespace TalbeMex.Core;

public sealed record UserSummary(string Id, string UserName, string? Email, UserStatus Status, string? Role);
