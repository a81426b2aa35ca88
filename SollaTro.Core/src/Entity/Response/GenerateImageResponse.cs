/*
 * Image generation reply with snake_case members: id, version, status, the echoed input, logs, a
 * creation time kept as a raw string, and cancel and get URLs. Unlike GetGenerateImageResponse, it
 * has no output or metrics.
 */
namespace SollaTro.Core.Entity.Response
{
    public class GenerateImageResponse
    {
        public string id { get; set; }
        public string version { get; set; }
        public Requests.GenerateImageInputRequest input { get; set; }
        public string logs { get; set; }
        public string status { get; set; }
        public string created_at { get; set; }
        public GenerateImageUrlsResponse urls { get; set; }
    }

    public class GenerateImageUrlsResponse
    {
        public string cancel { get; set; }
        public string get { get; set; }
    }
}
