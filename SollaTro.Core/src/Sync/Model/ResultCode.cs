/*
 * Numeric success and failure codes for fetching an object list, 1000 and 1001.
 */
namespace SollaTro.Core.Sync.Model
{
    public class ResultCode
    {
        public const int GetListObject_Success = 1000;

        public const int GetListObject_Failed = 1001;
    }
}
