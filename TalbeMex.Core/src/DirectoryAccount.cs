/*
 * A mutable holder for a directory account's attributes, with every value kept as a string, plus a
 * derived account name taken from the last segment of Name.
 */
namespace TalbeMex.Core;

public sealed class DirectoryAccount
{
    public string? DistinguishedName { get; set; }
    public string? Enabled { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? SamAccountName { get; set; }
    public string? Sid { get; set; }
    public string? UserPrincipalName { get; set; }
    public string? ObjectClass { get; set; }

    public string AccountName
    {
        get
        {
            var parts = Name.Split('\\');
            return parts.Length != 0 ? parts[^1] : Name;
        }
    }
}
