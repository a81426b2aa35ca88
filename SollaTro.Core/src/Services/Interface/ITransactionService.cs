/*
 * Transaction history views for recharges and coupons, plus invoice download and export.
 * DownloadInvoice matches the IBillingService signature, so one public method can satisfy both
 * interfaces.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface ITransactionService
{
    ExecutionResult TransactionRechargeHistoryView(TransactionRechargeHistoryViewRequest request);
    ExecutionResult TransactionCouponHistoryView(TransactionCouponHistoryViewRequest request);
    ExecutionResult DownloadInvoice(DownloadInvoiceRequest request);
    ExecutionResult TransactionExportInvoice(TransactionExportInvoiceRequest request);
}
