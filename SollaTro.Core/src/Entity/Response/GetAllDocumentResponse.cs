/*
 * Paged document listing. Data wraps the DocumentEntity list together with a PagingItem, so
 * callers reach the items through Data.Data.
 */
using SollaTro.Core.Entity.SupportPanel;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetAllDocumentResponse : BaseResponse
    {
        public AllDocumentResponseData Data { get; set; }
    }

    public class AllDocumentResponseData
    {
        public List<DocumentEntity> Data { get; set; }
        public Common.PagingItem PagingItem { get; set; }
    }
}
