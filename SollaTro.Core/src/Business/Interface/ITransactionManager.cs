/*
 * Contract for recharge and coupon transaction history, invoice download and invoice export.
 * DownloadInvoice has the same signature as IBillingManager's method of that name.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface ITransactionManager
{
    ExecutionResult TransactionRechargeHistoryView(
      TransactionRechargeHistoryViewRequest request);
    ExecutionResult TransactionCouponHistoryView(
      TransactionCouponHistoryViewRequest request);
    ExecutionResult DownloadInvoice(DownloadInvoiceRequest request);
    ExecutionResult TransactionExportInvoice(TransactionExportInvoiceRequest request);
}
