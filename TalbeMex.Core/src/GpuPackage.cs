/*
 * A mutable catalog entry for a GPU package that describes its hardware, the operating systems it
 * allows, and its pricing. Prices are decimals split into several period-based fields, each set
 * independently; nothing in the class derives one price from another. A nullable PriceHourOriginal
 * sits beside PriceHour so that a package can have no original hour price at all. Deleted is a
 * plain flag on the entry rather than a removal.
 */
namespace TalbeMex.Core;

public sealed class GpuPackage
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int Ordered { get; set; }
    public ServiceKind ServiceKind { get; set; }
    /// <summary>
    /// Both operating-system flags start as true, so a package built without setting them is
    /// treated as enabled for Windows and Ubuntu.
    /// </summary>
    public bool EnabledWindows { get; set; } = true;
    public bool EnabledUbuntu { get; set; } = true;
    public int GpuCount { get; set; }
    public int PackageType { get; set; }
    public int NodeCount { get; set; }
    public decimal Pricing { get; set; }
    public decimal MinimumCreate { get; set; }
    public decimal MinimumBoot { get; set; }
    public decimal PricingMonth { get; set; }
    public decimal Tflops { get; set; }
    public string? Description { get; set; }
    public string? ImageUrl { get; set; }
    public int DefaultStorageId { get; set; }
    /// <summary>
    /// RentByHour also starts as true, whereas the other boolean flags start as false.
    /// </summary>
    public bool RentByHour { get; set; } = true;
    public string? PricingUnit { get; set; }
    public string? GpuCode { get; set; }
    public string? Cpu { get; set; }
    public string? Memory { get; set; }
    public string? Storage { get; set; }
    public string? MicroArchitecture { get; set; }
    public bool NvLink { get; set; }
    public bool Deleted { get; set; }
    public bool CanCreate { get; set; }
    public bool CanBoot { get; set; }
    public string? SupportedSoftware { get; set; }
    public bool PoolEnabled { get; set; }
    public string? StructuredName { get; set; }
    public string? DetailGraphic { get; set; }
    public string? DetailSupport { get; set; }
    public int? PartnerId { get; set; }
    public bool NvLinkInstalled { get; set; }
    public decimal PriceHour { get; set; }
    public decimal? PriceHourOriginal { get; set; }
    public decimal PriceDay { get; set; }
    public decimal PriceWeek { get; set; }
    public decimal PriceMonth { get; set; }
    public decimal PriceSixHour { get; set; }
    public decimal PriceThreeHour { get; set; }
    public long MinimumTime { get; set; }
}
