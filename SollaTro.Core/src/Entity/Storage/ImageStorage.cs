/*
 * Describes one image storage server as plain settable properties: network identity, total and
 * available capacity, three shared directories, flags for the storage kind, a cache storage link,
 * an upload address and audit fields. No logic ties the values together.
 */
namespace SollaTro.Core.Entity.Storage;

public class ImageStorage
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string IpAddress { get; set; }
    public string MacAddress { get; set; }
    public long TotalCapacity { get; set; }
    public long AvailableCapacity { get; set; }
    public string SharedDirectory { get; set; }
    public string SharedDirectory2 { get; set; }
    public string SharedDirectory3 { get; set; }
    public bool IsDefault { get; set; }
    public bool IsSynology { get; set; }
    public bool Deleted { get; set; }
    public DateTime CreatedAt { get; set; }
    public string CreatedBy { get; set; }
    public DateTime LastModifiedAt { get; set; }
    public string LastModifiedBy { get; set; }
    /// <summary>
    /// These nullable flags have a third state, null, that is distinct from false, so readers must
    /// handle it before using them as a bool.
    /// </summary>
    public bool? IsSftpEnabled { get; set; }
    public bool? IsTrueNas { get; set; }
    public string RootPath { get; set; }
    public int Bandwidth { get; set; }
    public int StorageTypeId { get; set; }
    public int CacheStorageId { get; set; }
    public string UploadAddress { get; set; }
    public bool IsSeparateUploadActived { get; set; }
    public string CacheStorageText { get; set; }
    public string DisplayName { get; set; }
}
