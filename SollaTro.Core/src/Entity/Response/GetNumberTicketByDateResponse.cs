/*
 * Per-date ticket counts in the success/error shape. Each entry pairs a DateTime date with its
 * integer count.
 */
using System;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetNumberTicketByDateResponse : BaseTicketResponse
    {
        public List<NumberTicketByDateData> result { get; set; }
    }
    public class NumberTicketByDateData
    {
        public DateTime date { get; set; }
        public int count { get; set; }
    }
}
