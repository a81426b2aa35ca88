/*
 * Describes one VM package as configured on the server. It holds hardware detail strings, per-card
 * and per-node specifications, pricing with minimum amounts, and flags that control whether the
 * package can be created, booted, shown on admin or pooled. String properties use the
 * null-forgiving initializer, which silences nullable warnings but leaves each value null at
 * runtime until it is assigned.
 */
using Flurl;
using Newtonsoft.Json;

namespace SollaTro.Core.Entity.Package
{
    public class VmPackage
    {
        public string Id { get; set; } = null!;

        public int Ordered { get; set; }

        public int ServiceType { get; set; }

        public int NumberCard { get; set; }

        public int PackType { get; set; }

        public int NumberNode { get; set; }

        public int Ordering { get; set; }

        public decimal Pricing { get; set; }

        public string Name { get; set; } = null!;

        public decimal MinumumCreate { get; set; }

        /// <summary>Giá thuê tối thiểu trên cấu hình VM.</summary>
        public decimal MinimumBoot { get; set; }

        /// <summary>
        /// PricingMonth sits beside Pricing, and the unit of Pricing is given by the PricingUnit
        /// text.
        /// </summary>
        public decimal PricingMonth { get; set; }

        public string Description { get; set; } = null!;

        public string ImageUrl { get; set; } = null!;

        public string PricingUnit { get; set; } = null!;

        public decimal Tflops { get; set; }

        public string GpuCode { get; set; } = null!;

        public string DetailGraphic { get; set; } = null!;

        public string DetailCpu { get; set; } = null!;

        public string CpuInformation { get; set; } = null!;

        public string DetailMemory { get; set; } = null!;

        public string DetailStorage { get; set; } = null!;

        /// <summary>
        /// The Node-suffixed details run parallel to DetailCpu, DetailMemory and DetailStorage and
        /// sit alongside NumberNode.
        /// </summary>
        public string DetailCpuNode { get; set; } = null!;

        public string DetailMemoryNode { get; set; } = null!;

        public string DetailStorageNode { get; set; } = null!;

        public string DetailSupport { get; set; } = null!;

        public string MicroArchitecture { get; set; } = null!;

        public bool Deleted { get; set; }

        public bool Nvlink { get; set; }

        public string SupportSoftware { get; set; } = null!;

        public bool HideOnAdmin { get; set; }

        public int AdminSortOrder { get; set; }

        public bool CanCreated { get; set; }

        public bool CanBoot { get; set; }

        /// <summary>
        /// This is pipe-separated text: ServicePackageViewEntity splits a property of the same name
        /// on '|' into a type part and a short-name part.
        /// </summary>
        public string StructuredName { get; set; } = null!;

        public int DefaultStorageId { get; set; }

        public string CpuInformationNode { get; set; } = null!;

        /// <summary>Có dòng pool cho gói.</summary>
        public bool IsPoolEnabled { get; set; }
    }
}
