/*
 * Keeps a user's personal and business contact details as two parallel sets of name, address,
 * phone and tax code, tied to UserId, with a Deleted flag and IAuditable creation and modification
 * stamps.
 */
namespace TalbeMex.Core;

public sealed class UserProfile : IAuditable
{
    public int Id { get; set; }
    public string UserId { get; set; } = string.Empty;

    public string? PersonalName { get; set; }
    public string? PersonalAddress { get; set; }
    public string? PersonalPhone { get; set; }
    public string? PersonalTaxCode { get; set; }

    public string? BusinessName { get; set; }
    public string? BusinessAddress { get; set; }
    public string? BusinessPhone { get; set; }
    public string? BusinessTaxCode { get; set; }

    public bool Deleted { get; set; }

    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}
