/*
 * Attachment listing in the success/error shape. Its result holds the AttachmentEntity items next
 * to a separate integer totalCount.
 */
using SollaTro.Core.Entity.User;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetAttachmentByIdResponse : BaseTicketResponse
    {
        public AttachmentByIdResponseData result { get; set; }
    }
    public class AttachmentByIdResponseData
    {
        public List<AttachmentEntity> items { get; set; }
        public int totalCount { get; set; }
    }
}
