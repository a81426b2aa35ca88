/*
 * Timeline listing in the success/error shape. Its result holds the TimelineEntity items next to a
 * separate integer totalCount.
 */
using SollaTro.Core.Entity.User;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetTimelineByIdResponse : BaseTicketResponse
    {
        public TimelineByIdResponseData result { get; set; }
    }
    public class TimelineByIdResponseData
    {
        public List<TimelineEntity> items { get; set; }
        public int totalCount { get; set; }
    }
}
