/*
 * Document search response that lists the matching DocumentEntity items in Data.
 */
using SollaTro.Core.Entity.SupportPanel;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class FindDocumentResponse : BaseResponse
    {
        public List<DocumentEntity> Data { get; set; }
    }
}
