/*
 * Comment listing in the success/error shape. Its result holds the CommentEntity items next to a
 * separate integer totalCount.
 */
using SollaTro.Core.Entity.User;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetCommentByIdResponse : BaseTicketResponse
    {
        public CommentByIdResponseData result { get; set; }
    }
    public class CommentByIdResponseData
    {
        public List<CommentEntity> items { get; set; }
        public int totalCount { get; set; }
    }
}
