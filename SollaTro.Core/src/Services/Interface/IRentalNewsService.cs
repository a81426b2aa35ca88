/*
 * Rental news reads for active and important news, each taking its own request type and returning
 * ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests.RentalNews;


namespace SollaTro.Core.Services.Interface;

public interface IRentalNewsService
{
    ExecutionResult GetRentalNewsActive(GetRentalNewsActiveRequest request);
    ExecutionResult GetImportantNews(GetImportantNewsRequest request);
}
