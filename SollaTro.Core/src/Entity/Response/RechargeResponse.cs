/*
 * Recharge result. Data pairs an untyped MainData with invoice identifiers. MainDataMoMo and
 * MainDataOnepay are two payload shapes with identical fields: a pay URL, a message and a local
 * message.
 */
namespace SollaTro.Core.Entity.Response;

public class RechargeResponse : BaseResponse
{
    public RechargeResponseData Data { get; set; }
}

public class RechargeResponseData
{
    /// <summary>
    /// Typed as object, so callers must read or convert it into one of the MainData classes
    /// themselves.
    /// </summary>
    public object MainData { get; set; }
    public InvoiceResult InvoiceResult { get; set; }
}

public class InvoiceResult
{   
    public string InvoiceCode { get; set; }
    public string InvoiceId { get; set; }
    public string PaymentMethodId { get; set; }
    public string PaymentCode { get; set; }
}

public class MainDataMoMo
{
    public string PayUrl { get; set; }
    public string Message { get; set; }
    public string LocalMessage { get; set; }
}

public class MainDataOnepay
{
    public string PayUrl { get; set; }
    public string Message { get; set; }
    public string LocalMessage { get; set; }
}
