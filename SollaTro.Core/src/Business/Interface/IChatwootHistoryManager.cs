/*
 * Contract for reading chat history: listing a user's conversations and fetching one
 * conversation's messages. Both calls return an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IChatwootHistoryManager
{
    ExecutionResult GetListConversationsByUser(GetListConversationChatwootByUserRequest request);
    public ExecutionResult GetChatConversationById(
      GetListMessageChatwootByConversationIdRequest request);
}
