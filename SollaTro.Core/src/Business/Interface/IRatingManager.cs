/*
 * Contract with a single call that submits a rating request.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IRatingManager
{
    ExecutionResult RatingSubmit(RatingSubmitRequest request);
}
