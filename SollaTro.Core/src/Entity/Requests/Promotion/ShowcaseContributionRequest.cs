/*
 * Promotion submission with user, brand and project details. The screenshot and final-render
 * FileInfo members are skipped by Newtonsoft JSON serialization, so the JSON body carries only the
 * string fields.
 */
using System.IO;

namespace SollaTro.Core.Entity.Requests.Promotion
{
    public class ShowcaseContributionRequest : CouponVoucherRequestBase
    {
        public string Username { get; set; }
        public string BrandName { get; set; }
        public string ProjectName { get; set; }
        public string ProjectBrief { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public FileInfo WorkspaceScreenshotFileInfo { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public FileInfo FinalRenderFileInfo { get; set; }
        public string FinalRender { get; set; }
    }
}
