/*
 * Describes one sync job with its kind, status, progress text, three free string parameters, queue
 * flag and creation time.
 */
using SollaTro.Core.Enums.Sync;
using Newtonsoft.Json;
using System;
namespace SollaTro.Core.Entity.Sync
{
    public class JobSyncEntity
    {
        public int Id { get; set; }
        public bool InQueue { set; get; }
        /// <summary>
        /// With Json.NET, Type is read and written under the JSON name kind and Progress under log.
        /// Other properties keep their own names.
        /// </summary>
        [JsonProperty("kind")]
        public SyncJobType Type { set; get; }
        public SyncJobStatus Status { set; get; }
        [JsonProperty("log")]
        public string Progress { set; get; }
        public string Param1 { set; get; }
        public string Param2 { set; get; }
        public string Param3 { set; get; }
        public DateTime CreatedAt { set; get; }
    }
}
