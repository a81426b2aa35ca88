/*
 * Passes ticket, chat and ticket-count requests straight to a TicketService built in the
 * constructor and returns its ExecutionResult unchanged. Most methods first attach a new
 * CancellationTokenSource to the request, replacing whatever the caller set. GetListMessages,
 * GetListChats and RefreshTokenTicket pass the request as given, and GetUserInfo takes only a
 * token string. No result is inspected or altered here.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Ticket;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business
{
    /// <summary>
    /// Manager for Ticket business operations.
    /// Implements the Business layer in the three-layer architecture.
    /// </summary>
    public class TicketManager
    {
        /// <summary>
        /// Assigned once in the constructor and shared by every call; the manager keeps no other
        /// state.
        /// </summary>
        private ITicketService ticketService;

        /// <summary>
        /// The service is constructed directly, so each TicketManager holds its own TicketService
        /// instance rather than receiving one.
        /// </summary>
        public TicketManager() { ticketService = new TicketService(); }

        public ExecutionResult GetUserInfo(string token)
        {
            // Takes a raw token string instead of a request object, so there is no request on
            // which to set a cancellation source.
            return ticketService.GetUserInfo(token);
        }

        /// <summary>
        /// Get list of messages in a live chat session.
        /// </summary>
        public ExecutionResult GetListMessages(GetMessageLiveChatRequest request)
        {
            // Forwards the request as given, keeping any CancellationToken the caller already
            // placed on it, or none.
            return ticketService.GetListMessages(request);
        }

        /// <summary>
        /// Get list of chats for the current user.
        /// </summary>
        public ExecutionResult GetListChats(BaseRequest request)
        {
            return ticketService.GetListChats(request);
        }

        public ExecutionResult RefreshTokenTicket(RefreshTokenTicketRequest request)
        {
            // Like the two chat calls, this passes through without attaching a fresh cancellation
            // source.
            return ticketService.RefreshTokenTicket(request);
        }

        public ExecutionResult ForwardTicket(ForwardTicketRequest request)
        {
            // A new source is made per call, so two calls never share one. A source set earlier on
            // this same request object is replaced before the service sees it.
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.ForwardTicket(request);
        }

        public ExecutionResult GetListUserTeam(GetListUserTeamRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetListUserTeam(request);
        }

        public ExecutionResult CreateCommentTicket(CreateCommentTicketRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.CreateCommentTicket(request);
        }

        public ExecutionResult GetTicketForView(GetTicketForViewRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            // Same pattern as the calls above: a fresh source is attached, then the service result
            // is returned as is.
            return ticketService.GetTicketForView(request);
        }

        public ExecutionResult GetCommentById(GetCommentByIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetCommentById(request);
        }

        public ExecutionResult GetAttachmentById(GetAttachmentByIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetAttachmentById(request);
        }

        public ExecutionResult ViewAttachmentById(ViewAttachmentByIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.ViewAttachmentById(request);
        }

        public ExecutionResult GetTimelineById(GetTimelineByIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetTimelineById(request);
        }

        public ExecutionResult AcceptTicket(AcceptTicketRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.AcceptTicket(request);
        }

        public ExecutionResult UpdateStatusTicket(UpdateStatusTicketRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.UpdateStatusTicket(request);
        }

        public ExecutionResult GetAllTicket(GetAllTicketRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetAllTicket(request);
        }

        public ExecutionResult GetCountTicket(BaseRequest request)
        {
            // GetCountTicket, GetNumberTicketByDate and GetNumberTicketByTeam all take a plain
            // BaseRequest, so one request object can be passed to each in turn. Each call swaps in
            // its own fresh source.
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetCountTicket(request);
        }

        public ExecutionResult GetNumberTicketByDate(BaseRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetNumberTicketByDate(request);
        }

        public ExecutionResult GetNumberTicketByTeam(BaseRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return ticketService.GetNumberTicketByTeam(request);
        }
    }
}
