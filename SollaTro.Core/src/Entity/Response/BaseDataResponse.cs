/*
 * Generic response envelope that pairs a typed Data payload with status, error code and message.
 * It is not derived from BaseResponse.
 */
namespace SollaTro.Core.Entity.Response
{
    public class BaseDataResponse<T>
    {
        public Common.ExecutionResult.Status Result { get; set; }
        public int ErrorCode { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
    }
}
