/*
 * Talks to live-chat endpoints with plain HTTP: two GETs return raw response text and one POST
 * sends a JSON-serialized message. Unlike the other services, it sends no bearer token, uses no
 * encryption and takes no cancellation token. Every method blocks on the call and reports the
 * outcome in an `ExecutionResult`, storing either the response or the caught exception.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using Flurl.Http;
using log4net;
using Newtonsoft.Json;

namespace SollaTro.Core.Services
{
    public class LiveChatService : BaseService, ILiveChatService
    {
        public ExecutionResult GetListTickets()
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;

            try
            {
                // Fetches "rooms" and returns the body string untouched, leaving parsing to the
                // caller.
                var response = (url + "rooms")
                    .WithTimeout(30)
                    .GetStringAsync()
                    .GetAwaiter()
                    .GetResult();

                result.Data = response;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult GetListMessages(int idRoom)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;

            try
            {
                // The room id is appended as a path segment, so for example an idRoom of 42 yields
                // "/api/messages/42".
                var response = (string.Concat(url, "messages/", idRoom))
                    .WithTimeout(30)
                    .GetStringAsync()
                    .GetAwaiter()
                    .GetResult();

                result.Data = response;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult SaveMessage(SaveMessageLiveChatRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;

            try
            {
                // The request is serialized with Newtonsoft as plain JSON. `Data` receives the
                // response object returned by the post, not a body string, unlike the two GET
                // methods.
                var response = (url + "messages")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(JsonConvert.SerializeObject(request))
                    .GetAwaiter()
                    .GetResult();

                result.Data = response;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Every endpoint path in this class is appended to this value.
        /// </summary>
        private string url = "/api/";
    }
}
