/*
 * Response whose Data carries two independent flags, ExistName and ExistCondition. The code does
 * not link their values to each other.
 */
namespace SollaTro.Core.Entity.Response
{
    public class CheckExistDocumentReponse : BaseResponse
    {
        public CheckExistDocumentData Data { get; set; }
    }

    public class CheckExistDocumentData
    {
        public bool ExistName { get; set; }
        public bool ExistCondition { get; set; }
    }
}
