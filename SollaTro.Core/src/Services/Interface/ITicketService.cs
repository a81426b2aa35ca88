/*
 * Ticket desk operations, all returning ExecutionResult: listing and counting tickets, status
 * updates, accept and forward, timelines, comments, attachments, team members and token refresh.
 * Most take a dedicated request type, but the counters and the chat list take only BaseRequest,
 * and GetUserInfo takes a raw string.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Ticket;

namespace SollaTro.Core.Services.Interface;

public interface ITicketService
{
    /// <summary>
    /// The only member here that takes a plain string instead of a request object.
    /// </summary>
    ExecutionResult GetUserInfo(string ticket);
    /// <summary>
    /// Shares its name with ILiveChatService.GetListMessages but takes a GetMessageLiveChatRequest
    /// rather than an integer room id.
    /// </summary>
    ExecutionResult GetListMessages(GetMessageLiveChatRequest request);

    ExecutionResult GetListChats(BaseRequest request);
    ExecutionResult GetNumberTicketByTeam(BaseRequest request);
    ExecutionResult GetNumberTicketByDate(BaseRequest request);
    ExecutionResult GetCountTicket(BaseRequest request);
    ExecutionResult GetAllTicket(GetAllTicketRequest request);
    ExecutionResult UpdateStatusTicket(UpdateStatusTicketRequest request);
    ExecutionResult AcceptTicket(AcceptTicketRequest request);
    ExecutionResult GetTimelineById(GetTimelineByIdRequest request);
    ExecutionResult GetCommentById(GetCommentByIdRequest request);
    ExecutionResult GetAttachmentById(GetAttachmentByIdRequest request);
    ExecutionResult ViewAttachmentById(ViewAttachmentByIdRequest request);
    ExecutionResult GetTicketForView(GetTicketForViewRequest request);
    ExecutionResult CreateCommentTicket(CreateCommentTicketRequest request);
    ExecutionResult GetListUserTeam(GetListUserTeamRequest request);

    ExecutionResult ForwardTicket(ForwardTicketRequest request);

    ExecutionResult RefreshTokenTicket(RefreshTokenTicketRequest request);
}
