/*
 * Extra-service operations returning ExecutionResult; CreateRequest takes the generic
 * CommonCreateRequestRequest, while the port check and the history view have their own request
 * types.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IExtraServiceService
{
    ExecutionResult CreateRequest(CommonCreateRequestRequest request);
    ExecutionResult ExtraServiceCheckPort(CheckPortRequest request);
    ExecutionResult ExtraServiceHistoryView(ExtraServiceHistoryViewRequest request);
}
