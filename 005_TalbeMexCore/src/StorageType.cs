namespace TalbeMex.Core;

/// <summary>
/// Where a storage area lives.
/// </summary>
public enum StorageType
{
    Local = 0,
    S3,
    Nas,
}
