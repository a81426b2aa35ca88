namespace TalbeMex.Core;

/// <summary>
/// Where a storage area lives. The numbers are the server's; no member is named in this code.
/// </summary>
public enum StorageType
{
}
