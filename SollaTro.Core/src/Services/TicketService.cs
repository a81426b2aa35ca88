/*
 * Wraps the ticket, chat, attachment, dashboard and token endpoints as blocking methods that each
 * return an ExecutionResult instead of throwing. Each method builds its address from the shared
 * prefix field, adds the caller's bearer token except in the two TokenAuth calls, waits on one
 * Flurl request and stores either the result or the caught exception in Data. Reads copy request
 * properties into the query string, while writes either serialize the request into a JSON body or
 * post an empty body. Data is response text for most calls, but it is the raw response object for
 * ForwardTicket, CreateCommentTicket, AcceptTicket and UpdateStatusTicket. No method writes to a
 * field, so no call depends on another having run first.
 */
using System;
using Flurl;
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Ticket;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using Newtonsoft.Json;

namespace SollaTro.Core.Services
{
    /// <summary>
    /// Every method follows one pattern. It starts as Failed, makes a blocking HTTP call, and only
    /// switches to Success after the call returns. Data holds the payload on success or the caught
    /// exception on failure, so callers must check Result before casting Data.
    /// </summary>
    public class TicketService : BaseService, ITicketService
    {
        /// <summary>
        /// Every endpoint path is appended to this prefix, so changing it moves all calls in the
        /// class at once. Only slash-separated paths are added after it, so keep the trailing
        /// slash: without it, "/api" plus "services/..." would run together into
        /// "/apiservices/...".
        /// </summary>
        private string url = "/api/";

        /// <summary>
        /// Sends only the bearer token, with no query or body, and on success puts the raw JSON
        /// text of the session information into Data unparsed. Callers deserialize it themselves
        /// after checking Result.
        /// </summary>
        public ExecutionResult GetUserInfo(string token)
        {
            var exc = new ExecutionResult();
            // Failed is set before the call so that any exception thrown inside the try leaves the
            // result marked as failed without further work in the catch blocks.
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // The path is fixed and takes no values from the caller, so the token alone
                // decides whose session comes back.
                var urlFull = $"{url}services/app/Session/GetCurrentLoginInformations";
                // GetAwaiter().GetResult() blocks the calling thread until the request finishes
                // and rethrows the original exception instead of wrapping it in an
                // AggregateException, so the typed catch below still matches. The timeout is 30
                // seconds.
                var response = urlFull.WithOAuthBearerToken(token).WithTimeout(30).GetStringAsync().GetAwaiter().GetResult();

                // Data is set before Result, so Success is only ever seen together with a filled
                // Data.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                // FlurlHttpException must be caught before Exception, because C# rejects a
                // specific catch placed after a more general one. It covers non-success status
                // codes and Flurl timeouts, and callers can read the HTTP details from it after
                // casting Data.
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                // Catches everything Flurl does not wrap, such as a NullReferenceException when
                // the request argument is null. Result is still Failed here because Success is
                // only set on the last line of the try.
                exc.Data = ex;
                LogException(ex);
            }
            // The method returns exactly once, from this single point, whether the call succeeded
            // or not.
            return exc;
        }

        /// <summary>
        /// Fetches chat messages for either a ticket group or a direct conversation, chosen by
        /// request.IsTicket. No cancellation token is passed, so only the 30 second timeout can end
        /// a stalled call.
        /// </summary>
        public ExecutionResult GetListMessages(GetMessageLiveChatRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Both branches below overwrite this value, so the empty string never reaches
                // Data. An exception in either branch skips the assignment to Data entirely.
                var response = string.Empty;
                // Both branches call the same endpoint and differ only in how the conversation is
                // identified. The IsTicket branch sends uid and tenid, taken from the group
                // fields, and the other branch sends targetTenantId and targetUserId.
                if (request.IsTicket)
                {

                    // NullValueHandling.Remove drops any property whose value is null, so an unset
                    // MaxResultCount or group id is left out of the query string rather than sent
                    // as an empty value.
                    response = $"{url}services/app/ChatAppSSOService/GetUserChatMessages"
                            .WithOAuthBearerToken(request.AccessToken)
                            .SetQueryParams(new
                            {
                                uid = request.GroupId,
                                tenid = request.GroupTenantId,
                                maxResultCount = request.MaxResultCount
                            }, Flurl.NullValueHandling.Remove)
                            .WithTimeout(30)
                            .GetStringAsync().GetAwaiter().GetResult();
                }
                else
                {
                    // For example, with TargetTenantId 2, TargetUserId 15 and MaxResultCount null,
                    // the query becomes targetTenantId=2&targetUserId=15 with maxResultCount left
                    // out.
                    response = $"{url}services/app/ChatAppSSOService/GetUserChatMessages"
                             .WithOAuthBearerToken(request.AccessToken)
                             .SetQueryParams(new
                             {
                                 targetTenantId = request.TargetTenantId,
                                 targetUserId = request.TargetUserId,
                                 maxResultCount = request.MaxResultCount
                             }, Flurl.NullValueHandling.Remove)
                             .WithTimeout(30)
                             .GetStringAsync().GetAwaiter().GetResult();
                }

                // Data is the unparsed message list text from whichever branch ran.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Takes only the access token from the request and sends no query parameters, so every
        /// caller with the same token gets the same friend list.
        /// </summary>
        public ExecutionResult GetListChats(BaseRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                var urlFull = $"{url}services/app/ChatAppSSOService/GetUserChatFriendsWithSettings";
                // No cancellation token is passed here, unlike the ticket reads further down.
                var response = urlFull.WithOAuthBearerToken(request.AccessToken).WithTimeout(30).GetStringAsync().GetAwaiter().GetResult();

                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// The refresh call sends no bearer token; the request object itself supplies the values as
        /// query parameters.
        /// </summary>
        public ExecutionResult RefreshTokenTicket(RefreshTokenTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // The request fields go into the query string and the POST body is null, so the
                // Content-Type header describes no content. ReceiveString makes Data the raw
                // response text.
                var response = $"{url}TokenAuth/RefreshToken"
                               .WithHeader("Content-Type", "application/json")
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .PostAsync(null).ReceiveString()
                               .GetAwaiter().GetResult();


                // ReceiveString has already read the body, so Data is plain text and callers must
                // not treat it as a response object.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// The whole request object is serialized as the JSON body, and AccessToken also goes in
        /// the Authorization header.
        /// </summary>
        public ExecutionResult ForwardTicket(ForwardTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Serializes every public property of the request with the default Newtonsoft
                // settings. The result becomes the whole POST body.
                string jsonString = JsonConvert.SerializeObject(request);

                // PostStringAsync sends the JSON text as the body. The request's cancellation
                // token is passed, so the caller can abort the wait before the 30 seconds run out.
                var response = $"{url}services/app/TicketsAppSSOService/Forward"
                          .WithHeader("Content-Type", "application/json")
                          .WithOAuthBearerToken(request.AccessToken)
                          .WithTimeout(30)
                          .PostStringAsync(jsonString, request.CancellationToken.Token).GetAwaiter().GetResult();

                // Data is the response object returned by PostStringAsync, not the body text,
                // because no Receive call follows. Callers that need the returned content must
                // read it from this object.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Creates or edits a ticket comment by posting the serialized request as JSON, with the
        /// same body, header and cancellation handling as ForwardTicket.
        /// </summary>
        public ExecutionResult CreateCommentTicket(CreateCommentTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Whether the call creates or edits is decided by the request contents the server
                // receives, since this method sends the same way in both cases.
                string jsonString = JsonConvert.SerializeObject(request);

                var response = $"{url}services/app/TicketCommentsAppSSOService/CreateOrEdit"
                          .WithHeader("Content-Type", "application/json")
                          .WithOAuthBearerToken(request.AccessToken)
                          .WithTimeout(30)
                          .PostStringAsync(jsonString, request.CancellationToken.Token).GetAwaiter().GetResult();

                // As in ForwardTicket, Data holds the response object and not a string.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Reads the users offered in a team dropdown, passing the request's cancellation token as
        /// a named argument so that it binds to the right GetStringAsync parameter.
        /// </summary>
        public ExecutionResult GetListUserTeam(GetListUserTeamRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                var urlFull = $"{url}services/app/TicketsAppSSOService/GetAllUsersForTableDropdown";
                // Every non-null property of the request becomes a query parameter, so adding a
                // property to the request type changes the URL this method sends.
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                // On success Data is the unparsed JSON text.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Loads one ticket for display. Its filter values come only from the request's non-null
        /// properties, so an unset property widens nothing on the client side and is simply not
        /// sent.
        /// </summary>
        public ExecutionResult GetTicketForView(GetTicketForViewRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Same read shape as GetListUserTeam, and only this path differs.
                var urlFull = $"{url}services/app/TicketsAppSSOService/GetTicketForView";
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Reads a ticket's comments from the GetAll endpoint. The selection depends on which
        /// request properties are set, because the whole request becomes the query.
        /// </summary>
        public ExecutionResult GetCommentById(GetCommentByIdRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Although the method name mentions one id, the endpoint is a list query, so Data
                // may hold several comments as JSON text.
                var urlFull = $"{url}services/app/TicketCommentsAppSSOService/GetAll";
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Lists attachments through the same query-from-request pattern as GetCommentById, against
        /// the attachment service.
        /// </summary>
        public ExecutionResult GetAttachmentById(GetAttachmentByIdRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Data on success is the JSON list text, not file content.
                var urlFull = $"{url}services/app/AttachmentsAppSSOService/GetAll";
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Only Id is sent, not the whole request, so other request properties never reach the
        /// query string for this call.
        /// </summary>
        public ExecutionResult ViewAttachmentById(ViewAttachmentByIdRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                var urlFull = $"{url}services/app/AttachmentsAppSSOService/GetImageById";
                // This call allows 300 seconds, which is five minutes, ten times the 30 seconds
                // used everywhere else. Lowering it makes slow image responses fail with a timeout
                // that lands in the FlurlHttpException handler.
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(new { Id = request.Id }, Flurl.NullValueHandling.Remove)
                               .WithTimeout(300)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                // The image response is read as a string, so Data holds text and any binary
                // content has to be carried inside that text.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Reads the ticket timeline entries, with the request properties as the query and the
        /// caller's cancellation token honoured.
        /// </summary>
        public ExecutionResult GetTimelineById(GetTimelineByIdRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // The path differs from the comment and attachment reads only by its service
                // segment.
                var urlFull = $"{url}services/app/TicketTimelinesAppSSOService/GetAll";
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// The request is sent as query parameters with an empty POST body. The serialized
        /// jsonString is not used by this call.
        /// </summary>
        public ExecutionResult AcceptTicket(AcceptTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                string jsonString = JsonConvert.SerializeObject(request);

                // Unlike the other posts with a null body, this one has no ReceiveString, so the
                // body is never read here.
                var response = $"{url}services/app/TicketsAppSSOService/Accept"
                          .WithHeader("Content-Type", "application/json")
                          .WithOAuthBearerToken(request.AccessToken)
                          .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                          .WithTimeout(30)
                          .PostAsync(null).GetAwaiter().GetResult();

                // Data is the response object, so callers inspecting a successful accept get
                // status and headers, not text.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// The new status travels in the JSON body, unlike AcceptTicket, which sends its fields in
        /// the query.
        /// </summary>
        public ExecutionResult UpdateStatusTicket(UpdateStatusTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // The serialized request becomes the body; any field the server needs for the
                // status change must be a public property of the request type.
                string jsonString = JsonConvert.SerializeObject(request);

                var response = $"{url}services/app/TicketsAppSSOService/ChangeStatus"
                          .WithHeader("Content-Type", "application/json")
                          .WithOAuthBearerToken(request.AccessToken)
                          .WithTimeout(30)
                          .PostStringAsync(jsonString, request.CancellationToken.Token).GetAwaiter().GetResult();

                // No Receive call follows PostStringAsync, so Data is the response object, as in
                // ForwardTicket.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Lists tickets with every non-null request property turned into a query parameter. Paging
        /// or filtering values set on the request therefore reach the server unchanged.
        /// </summary>
        public ExecutionResult GetAllTicket(GetAllTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // This GetAll path is in the tickets service, separate from the comment,
                // attachment and timeline GetAll paths.
                var urlFull = $"{url}services/app/TicketsAppSSOService/GetAll";
                var response = urlFull.WithOAuthBearerToken(request.AccessToken)
                               .SetQueryParams(request, Flurl.NullValueHandling.Remove)
                               .WithTimeout(30)
                               .GetStringAsync(cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// The three dashboard methods POST with a null body and only the bearer token, and they
        /// pass no cancellation token, so they can only end by completing, failing or reaching the
        /// 30 second timeout.
        /// </summary>
        public ExecutionResult GetCountTicket(BaseRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // Only the token is sent, so the statistics returned depend on the account and not
                // on any parameter.
                var response = $"{url}services/app/DashboardsAppSSOService/QuantityStatistics"
                               .WithHeader("Content-Type", "application/json")
                               .WithOAuthBearerToken(request.AccessToken)
                               .WithTimeout(30)
                               .PostAsync(null).ReceiveString()
                               .GetAwaiter().GetResult();


                // ReceiveString above makes Data the statistics as text.
                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Has the same shape as GetCountTicket, and only the ReportByDay path differs. No date
        /// range is sent, so the server chooses the days covered.
        /// </summary>
        public ExecutionResult GetNumberTicketByDate(BaseRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                var response = $"{url}services/app/DashboardsAppSSOService/ReportByDay"
                               .WithHeader("Content-Type", "application/json")
                               .WithOAuthBearerToken(request.AccessToken)
                               .WithTimeout(30)
                               .PostAsync(null).ReceiveString()
                               .GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// Has the same shape as the other two dashboard calls, and only the ReportByTeam path
        /// differs.
        /// </summary>
        public ExecutionResult GetNumberTicketByTeam(BaseRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // No team filter is sent, so the report covers whatever teams the token's account
                // can see.
                var response = $"{url}services/app/DashboardsAppSSOService/ReportByTeam"
                               .WithHeader("Content-Type", "application/json")
                               .WithOAuthBearerToken(request.AccessToken)
                               .WithTimeout(30)
                               .PostAsync(null).ReceiveString()
                               .GetAwaiter().GetResult();


                exc.Data = response;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            return exc;
        }

        /// <summary>
        /// This is the only call whose body and response are both passed through EncryptionHelper;
        /// Data ends up as the decrypted string, not the wire payload.
        /// </summary>
        public ExecutionResult GetTokenTicket(GetTokenTicketRequest request)
        {
            var exc = new ExecutionResult();
            exc.Result = ExecutionResult.Status.Failed;
            try
            {
                // The request is encrypted before sending, so the body is not the request
                // serialized as JSON.
                var encryptString = EncryptionHelper.Encrypt(request);
                
                // No bearer token is attached, since this call is the one that obtains
                // credentials. ReceiveJson parses the reply into an EncryptionEntity, so a reply
                // that is not valid JSON throws before decryption.
                var response = $"{url}TokenAuth/Authenticate".WithHeader("Content-Type", "application/json")
                                .WithTimeout(30)
                                .PostStringAsync(encryptString, request.CancellationToken.Token)
                                .ReceiveJson<EncryptionEntity>()
                                .GetAwaiter().GetResult();

                // Decryption happens inside the try, so a decryption failure is caught by the
                // general handler and the result stays Failed.
                string decryptString = EncryptionHelper.Decrypt(response);

                // Data is the decrypted text. Callers parse it themselves to get the token values.
                exc.Data = decryptString;
                exc.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException fe)
            {
                // Status failures from the authenticate call land here, while failures to decrypt
                // land in the general handler below.
                exc.Data = fe;
                LogException(fe);
            }
            catch (Exception ex)
            {
                exc.Data = ex;
                LogException(ex);
            }
            // The caller can tell a decryption failure from a network failure only by the
            // exception type stored in Data.
            return exc;
        }
    }
}
