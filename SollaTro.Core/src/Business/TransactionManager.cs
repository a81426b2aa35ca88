/*
 * Implements ITransactionManager by forwarding recharge history, coupon history, invoice download
 * and invoice export requests to a TransactionService it creates itself. Each of the four methods
 * attaches a new CancellationTokenSource to the request before the call and returns the service's
 * ExecutionResult untouched.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business
{
    /// <summary>
    /// Manager for Transaction business operations.
    /// Implements the Business layer in the three-layer architecture with interface ITransactionManager.
    /// </summary>
    public class TransactionManager : ITransactionManager
    {
        /// <summary>
        /// Created in the constructor and reused for every call on this manager.
        /// </summary>
        private ITransactionService transactionService;

        public TransactionManager() { transactionService = new TransactionService(); }

        public ExecutionResult TransactionRechargeHistoryView(TransactionRechargeHistoryViewRequest request)
        {
            // Replaces any source already on the request, so the service receives one made for
            // this call.
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transactionService.TransactionRechargeHistoryView(request);
        }

        public ExecutionResult TransactionCouponHistoryView(TransactionCouponHistoryViewRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transactionService.TransactionCouponHistoryView(request);
        }

        /// <summary>
        /// Download invoice for a transaction.
        /// </summary>
        public ExecutionResult DownloadInvoice(DownloadInvoiceRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            // The result is whatever the service produced; no invoice data is read or written at
            // this layer.
            return transactionService.DownloadInvoice(request);
        }

        public ExecutionResult TransactionExportInvoice(TransactionExportInvoiceRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transactionService.TransactionExportInvoice(request);
        }
    }
}
