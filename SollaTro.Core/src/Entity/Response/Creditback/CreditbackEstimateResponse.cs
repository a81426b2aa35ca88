/*
 * Response holding a list of estimates. Each estimate gives a start and end time, a policy name
 * and a decimal creditback amount.
 */
using System;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response.Creditback;

public class CreditbackEstimateResponse : BaseResponse
{
    public List<CreditbackEstimate>? Data { get; set; }
}

public class CreditbackEstimate
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string? PolicyName { get; set; }
    public decimal Creditback { get; set; }
}
