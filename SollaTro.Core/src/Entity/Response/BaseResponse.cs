/*
 * Base envelope of Result status, numeric ErrorCode and Message, which many of the response types
 * here extend.
 */
namespace SollaTro.Core.Entity.Response
{
    public class BaseResponse
    {
        public Common.ExecutionResult.Status Result { get; set; }
        public int ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
