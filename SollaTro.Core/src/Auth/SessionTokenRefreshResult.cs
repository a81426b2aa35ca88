using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper.Request;
using Newtonsoft.Json;
using System;
using ExecutionResultType = SollaTro.Core.Common.ExecutionResult.Status;

namespace SollaTro.Core.Auth
{
    /// <summary>
    /// Interprets the refresh endpoint's outcome -- three states that drive
    /// very different reactions, which collapsing to pass/fail would conflate.
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    ///   <item><see cref="Succeeded"/> -- new tokens ready to store.</item>
    ///   <item><see cref="ShouldSignOut"/> -- the gateway rejected these
    ///         credentials (401/403 or no token in the response), which no amount of
    ///         waiting can change.</item>
    ///   <item><see cref="IsTransient"/> -- nothing was confirmed either
    ///         way, usually the network; the only case still worth retrying.</item>
    /// </list>
    /// </remarks>
    public sealed class SessionTokenRefreshResult
    {
        public bool Succeeded { get; init; }

        /// <summary>
        /// The gateway confirmed the refresh token is missing or invalid.
        /// Only meaningful when <see cref="Succeeded"/> is false.
        /// </summary>
        public bool ShouldSignOut { get; init; }

        public string AccessToken { get; init; }
        public string RefreshToken { get; init; }
        public DateTimeOffset? ExpiresAt { get; init; }

        /// <summary>
        /// Derived, so Succeeded and ShouldSignOut are the only two states that are set.
        /// </summary>
        public bool IsTransient => !Succeeded && !ShouldSignOut;

        /// <summary>
        /// Classifies the outcome of the refresh call.
        /// </summary>
        public static SessionTokenRefreshResult From(ExecutionResult result)
        {
            var text = ExtractJson(result);

            // With no body, a non-auth failure, including a null result, is treated as transient
            // and kept for retry.
            if (string.IsNullOrWhiteSpace(text))
            {
                // With no body, the only signal is how the call ended.
                return IsAuthFailure(result?.Data)
                    ? new SessionTokenRefreshResult { ShouldSignOut = true }
                    : new SessionTokenRefreshResult();
            }

            LoginResponse response;

            try
            {
                // A null deserialization result fails the pattern check below and so signs out.
                response = JsonConvert.DeserializeObject<LoginResponse>(text);
            }
            catch (JsonException)
            {
                // A body that does not parse is not a recoverable answer.
                return new SessionTokenRefreshResult { ShouldSignOut = true };
            }

            // Success with an empty access token still counts as a rejection, not a success.
            if (response is { Result: ExecutionResultType.Success }
                && !string.IsNullOrWhiteSpace(response.Data?.AccessToken))
            {
                return new SessionTokenRefreshResult
                {
                    Succeeded = true,
                    AccessToken = response.Data.AccessToken,
                    RefreshToken = response.Data.RefreshToken,
                    ExpiresAt = response.Data.ExpiresAt
                };
            }

            // A response with no usable token: the gateway answered and declined.
            return new SessionTokenRefreshResult { ShouldSignOut = true };
        }

        /// <summary>
        /// The response body: on success the result data, on failure the
        /// decrypted body of the <see cref="FlurlHttpException"/>'s response.
        /// </summary>
        private static string ExtractJson(ExecutionResult result)
        {
            if (result is null)
                return null;

            // On success the body is Data's text; a non-string Data is converted with ToString.
            if (result.Result == ExecutionResultType.Success)
                return result.Data?.ToString();

            // A server-side error (5xx) body is not read, so From treats it as transient.
            if (result.Data is FlurlHttpException flurl && flurl.StatusCode is not (>= 500 and <= 599))
            {
                try
                {
                    // Blocks synchronously on the body read; only a Flurl failure is caught here,
                    // and any other exception from reading or decrypting reaches the caller.
                    return EncryptionHelper.DecryptResponseBody(flurl.GetResponseStringAsync().GetAwaiter().GetResult());
                }
                catch (FlurlHttpException)
                {
                    // Body unavailable; the status code still stands.
                }
            }

            // When reading the body failed for a Flurl error, the cast gives null, so From falls
            // back to the status code.
            return result.Data as string;
        }

        public static bool IsAuthFailure(object data)
            => data is FlurlHttpException { StatusCode: 401 or 403 };
    }
}
