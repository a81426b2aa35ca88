/*
 * Animation showcase submission with user, brand and project details. The screenshot and video
 * FileInfo members are skipped by Newtonsoft JSON serialization, so the JSON body carries only the
 * string fields.
 */
using System.IO;

namespace SollaTro.Core.Entity.Requests.Promotion
{
    public class ShowcaseYourAnimationRequest : CouponVoucherRequestBase
    {
        public string Username { get; set; }
        public string BrandName { get; set; }
        public string ProjectName { get; set; }
        public string ProjectBrief { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public FileInfo WorkspaceScreenshotFileInfo { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public FileInfo VideoAnimationFileInfo { get; set; }
        public string VideoAnimationLink { get; set; }
    }
}
