/*
 * Live chat: listing tickets takes no argument, messages are listed by an integer room id, and
 * SaveMessage takes a request object.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface ILiveChatService
{
    ExecutionResult GetListTickets();
    ExecutionResult GetListMessages(int idRoom);
    ExecutionResult SaveMessage(SaveMessageLiveChatRequest request);
}
