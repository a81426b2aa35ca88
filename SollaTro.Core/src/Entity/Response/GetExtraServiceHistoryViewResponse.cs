/*
 * Paged extra-service history. Data wraps the ExtraServiceHistoryDto items with a PagingItem, so
 * callers reach the items through Data.Data.
 */
using SollaTro.Core.Dto.Payment;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetExtraServiceHistoryViewResponse : BaseResponse
    {
        public ObjectExtraServiceHistoryResponse Data { get; set; }
    }

    public class ObjectExtraServiceHistoryResponse
    {
        public List<ExtraServiceHistoryDto> Data { get; set; }
        public Common.PagingItem PagingItem { get; set; }
    }
}
