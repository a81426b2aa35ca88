/*
 * Fetches important news and active rental news through a RentalNewsService created with the
 * manager. Before each call it attaches a new CancellationTokenSource, named with its full
 * System.Threading namespace, to the request.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests.RentalNews;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business
{
    /// <summary>
    /// Implements no interface, so callers depend on this concrete class.
    /// </summary>
    public class RentalNewsManager
    {
        private IRentalNewsService rentalNewsService;

        public RentalNewsManager()
        {
            rentalNewsService = new RentalNewsService();
        }

        public ExecutionResult GetImportantNews(GetImportantNewsRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return rentalNewsService.GetImportantNews(request);
        }

        public ExecutionResult GetRentalNewsActive(GetRentalNewsActiveRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return rentalNewsService.GetRentalNewsActive(request);
        }
    }
}
