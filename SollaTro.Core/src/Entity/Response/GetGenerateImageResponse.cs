/*
 * Polled image generation result in snake_case. It extends the GenerateImageResponse fields with
 * an output string list, start and completion times kept as raw strings, and a metrics block
 * holding a double predict_time.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetGenerateImageResponse
    {
        public string id { get; set; }
        public string version { get; set; }
        public Requests.GenerateImageInputRequest input { get; set; }
        public string logs { get; set; }
        public List<string> output { get; set; }
        public string status { get; set; }
        public string created_at { get; set; }
        public string started_at { get; set; }
        public string completed_at { get; set; }
        public GetGenerateImageMetricsResponse metrics { get; set; }
        /// <summary>
        /// This is typed as GenerateImageUrlsResponse from the sibling file, not as
        /// GetGenerateImageUrlsResponse below, although both have cancel and get.
        /// </summary>
        public GenerateImageUrlsResponse urls { get; set; }
    }

    public class GetGenerateImageMetricsResponse
    {
        public double predict_time { get; set; }
    }

    public class GetGenerateImageUrlsResponse
    {
        public string cancel { get; set; }
        public string get { get; set; }
    }
}
