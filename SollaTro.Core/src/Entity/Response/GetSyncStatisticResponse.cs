/*
 * Response carrying four independent integer sync counters in Data. Each counter stays zero unless
 * it is set.
 */
namespace SollaTro.Core.Entity.Response
{
    public class GetSyncStatisticResponse : BaseResponse
    {
        public SyncStatisticData Data { get; set; }
    }

    public class SyncStatisticData
    {
        public int CountAppToS3 { get; set; }
        public int CountS3ToZ { get; set; }
        public int CountYToS3 { get; set; }
        public int CountS3ToApp { get; set; }
    }
}
