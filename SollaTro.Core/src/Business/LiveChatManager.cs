/*
 * Forwards live-chat ticket list, message list and message save calls to a LiveChatService it
 * creates itself. Unlike most managers here, it attaches no CancellationTokenSource and implements
 * no interface.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business
{
    public class LiveChatManager
    {
        private ILiveChatService liveChatService;

        public LiveChatManager()
        {
            liveChatService = new LiveChatService();
        }

        public ExecutionResult GetListTickets()
        {
            return liveChatService.GetListTickets();
        }

        /// <summary>
        /// The room id goes to the service as given, with no range check.
        /// </summary>
        public ExecutionResult GetListMessages(int idRoom)
        {
            return liveChatService.GetListMessages(idRoom);
        }

        public ExecutionResult SaveMessage(SaveMessageLiveChatRequest request)
        {
            return liveChatService.SaveMessage(request);
        }
    }
}
