/*
 * Forwards rating submissions to a RatingService created with the manager. It first puts a new
 * CancellationTokenSource on the request and then returns the service's ExecutionResult as is.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class RatingManager : IRatingManager
    {
        private IRatingService ratingService;
        public RatingManager()
        {
            ratingService = new RatingService();
        }
        public ExecutionResult RatingSubmit(RatingSubmitRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return ratingService.RatingSubmit(request);
        }
    }
}
