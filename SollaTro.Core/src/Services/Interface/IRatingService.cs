/*
 * Rating submission: one method taking a RatingSubmitRequest and returning ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;


namespace SollaTro.Core.Services.Interface;

public interface IRatingService
{
    ExecutionResult RatingSubmit(RatingSubmitRequest request);
}
