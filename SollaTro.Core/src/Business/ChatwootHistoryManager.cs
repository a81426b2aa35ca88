/*
 * Implements IChatwootHistoryManager by setting a fresh CancellationTokenSource on each request
 * and handing it to a ChatwootHistoryService created in the constructor. It returns that service's
 * ExecutionResult unchanged.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business;

public class ChatwootHistoryManager : IChatwootHistoryManager
{
    private readonly IChatwootHistoryService chatwootHistoryService;

    public ChatwootHistoryManager()
    {
        chatwootHistoryService = new ChatwootHistoryService();
    }

    public ExecutionResult GetListMessagesByUser(GetListMessageChatwootByUserRequest request)
    {
        // Any token the caller supplied is replaced before the service sees the request.
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return chatwootHistoryService.GetListMessagesByUser(request);
    }

    public ExecutionResult GetListConversationsByUser(GetListConversationChatwootByUserRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return chatwootHistoryService.GetListConversationsByUser(request);
    }

    /// <summary>
    /// Takes a GetListMessageChatwootByConversationIdRequest and forwards it to the service's
    /// GetChatConversationById.
    /// </summary>
    public ExecutionResult GetChatConversationById(GetListMessageChatwootByConversationIdRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return chatwootHistoryService.GetChatConversationById(request);
    }
}
