/*
 * Result messages for listing objects, plus an unknown-error template whose {0} placeholder is
 * filled with a leading value.
 */
namespace SollaTro.Core.Sync.Model
{
    public class ResultMsg
    {
        public const string UnknownError = "{0} : An unknown error has occurred, please try again later or contact support. Thank you.";

        public const string GetListObject_Success = "Get list object success !";

        public const string GetListObject_Failed = "Get list object failed !";
    }
}
