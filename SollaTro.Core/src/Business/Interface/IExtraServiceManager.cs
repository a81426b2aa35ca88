/*
 * Contract for extra service requests: creating one, checking a port and viewing history. Each
 * call returns an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IExtraServiceManager
{
    ExecutionResult CreateRequest(CommonCreateRequestRequest request);
    ExecutionResult ExtraServiceCheckPort(CheckPortRequest request);
    ExecutionResult ExtraServiceHistoryView(ExtraServiceHistoryViewRequest request);
}
