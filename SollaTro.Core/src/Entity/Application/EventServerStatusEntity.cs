/*
 * Holds one package's availability for Windows and Ubuntu support, with display texts and
 * visibility flags. CopyFrom refreshes an instance in place from another one.
 */
namespace SollaTro.Core.Entity.Application;

public class EventServerStatusEntity
{
    public string Package { get; set; }
    public string PackageName { get; set; }
    public string PackageNameLite { get; set; }
    public string PackageDescription { get; set; }
    public string PackageContentShow { get; set; }

    public int Total { get; set; }
    public int Available { get; set; }
    public decimal Percenta { get; set; }
    /// <summary>
    /// Availability is derived from the counts on each read, so updating Available also updates the
    /// flag.
    /// </summary>
    public bool IsWindowsAvailable => Available > 0;
    public string StatusText { get; set; }

    public int TotalUbuntuSupport { get; set; }
    public int AvailableUbuntuSupport { get; set; }
    public decimal PercentaUbuntuSupport { get; set; }
    public bool IsUbuntuAvailable => AvailableUbuntuSupport > 0;
    public string StatusTextUbuntuSupport { get; set; }

    public List<int> ClassifyHide { get; set; }
    public bool IsShow { get; set; }
    public string AvailableParam { get; set; }
    public bool IsLastVisible { get; set; }

    /// <summary>
    /// Copies only a subset: Total, both Percenta values, TotalUbuntuSupport, PackageNameLite,
    /// ClassifyHide and IsLastVisible keep their current values. The other instance must not be
    /// null.
    /// </summary>
    public void CopyFrom(EventServerStatusEntity other)
    {
        Package = other.Package;
        PackageName = other.PackageName;
        PackageDescription = other.PackageDescription;
        PackageContentShow = other.PackageContentShow;
        Available = other.Available;
        AvailableUbuntuSupport = other.AvailableUbuntuSupport;
        AvailableParam = other.AvailableParam;
        StatusText = other.StatusText;
        StatusTextUbuntuSupport = other.StatusTextUbuntuSupport;
        IsShow = other.IsShow;
    }
}
