/*
 * Read operations over chat history, each returning ExecutionResult; messages can be fetched per
 * user or per conversation id, and conversations per user.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IChatwootHistoryService
{
    ExecutionResult GetListMessagesByUser(GetListMessageChatwootByUserRequest request);
    ExecutionResult GetListConversationsByUser(GetListConversationChatwootByUserRequest request);
    ExecutionResult GetChatConversationById(GetListMessageChatwootByConversationIdRequest request);
}
