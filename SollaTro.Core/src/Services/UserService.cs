/*
 * Wraps the desktop app's calls to a remote HTTP API as blocking methods that each return an
 * ExecutionResult: account and login, two-factor settings, parameters, version and heartbeat
 * reporting, tracking, settings screens and live chat. Most methods follow one path.
 * EncryptionHelper.Encrypt turns the request object into a string, Flurl posts it to a path
 * appended to urlAppDesktop, and the JSON reply is read as an EncryptionEntity.
 * EncryptionHelper.Decrypt then turns that reply into the value stored in Data. Every method
 * catches all exceptions, stores the exception in Data, logs it and returns normally, so callers
 * must inspect Result before trusting Data. The only shared state is the logger and the two
 * read-only-in-practice URL fields, so the methods do not depend on each other's call order.
 */
using Flurl;
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Constants.User;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using log4net;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace SollaTro.Core.Services
{
    /// <summary>
    /// Each public method blocks the calling thread with GetAwaiter().GetResult() until the call
    /// completes, fails or times out, so calling one on a UI thread stalls it for that long.
    /// GetAwaiter().GetResult(), unlike .Result, rethrows the original exception rather than an
    /// AggregateException, which is what lets the FlurlHttpException catch blocks below match HTTP
    /// failures.
    /// </summary>
    public class UserService : BaseService, IUserService
    {
        /// <summary>
        /// Logger named after UserService; the methods below report failures through LogException
        /// rather than using this field directly.
        /// </summary>
        protected ILog Log = LogManager.GetLogger(typeof(UserService));
        /// <summary>
        /// Base address for nearly every call; endpoint names such as "login" or
        /// "two-factor/enable" are appended by plain string concatenation, so this value has to end
        /// with a slash. It is built once per instance from the host constant.
        /// </summary>
        private string urlAppDesktop = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/auth/";
        /// <summary>
        /// Used only by LoginSystemAsync; unlike urlAppDesktop it holds a path with no host part.
        /// </summary>
        private string urlLoginSystem = "/api/auth/";

        #region Account & Login

        /// <summary>
        /// Updates user information, specifically the name.
        /// </summary>
        public ExecutionResult UpdateUserInfo(UpdateUserInfoRequest request)
        {
            // The result starts as Failed so that every exception path returns Failed with no
            // further assignment; only the last line of the try block sets Success.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                // The request object is encrypted into the body string, while the access token
                // travels separately in the Authorization header set by WithOAuthBearerToken.
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                // WithTimeout(30) is in seconds; when it elapses Flurl throws a
                // FlurlHttpTimeoutException, a FlurlHttpException subtype, so the first catch
                // handles it. Under Flurl's default settings a non-success status code also raises
                // FlurlHttpException. ResponseContentRead makes the call wait for the whole body
                // before ReceiveJson parses it.
                var encryptResult = (urlAppDesktop + "update-user-info")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                // Decrypt runs inside the try, so a reply that parses but cannot be decrypted
                // leaves the result Failed, with that exception in Data. On the success path Data
                // holds whatever Decrypt returns, passed through without interpretation.
                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                // HTTP errors, timeouts and rejected status codes end here. The exception object
                // itself is stored, so a caller can read its status code or response from Data.
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                // Any other failure, for example from Encrypt, JSON parsing of the reply or
                // Decrypt, is stored and logged the same way; nothing is rethrown, so the method
                // always returns a result object.
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Same encrypt, post and decrypt sequence as UpdateUserInfo, against "user-details". The
        /// request's CancellationToken member supplies the token passed to Flurl, so the caller can
        /// abort the wait before the 30-second timeout.
        /// </summary>
        public ExecutionResult UserDetails(BaseUserRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "user-details")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Handles system authentication and login processes.
        /// </summary>
        public ExecutionResult LoginSystemAsync(LoginSystemRequest request)
        {
            // No status is set here, so if an exception occurs the returned Result is whatever the
            // ExecutionResult constructor leaves it as, not the explicit Failed used by the other
            // methods.
            var result = new ExecutionResult();

            try
            {
                // Unlike its neighbours, this call sends the request as plain JSON produced by
                // Newtonsoft, with no encryption and no bearer token.
                string loginData = JsonConvert.SerializeObject(request);

                // On success the whole local result is replaced by the ExecutionResult
                // deserialized from the reply, so Result and Data come straight from the server
                // with no Decrypt step. The request's cancellation token lets the caller abort the
                // call.
                result = (urlLoginSystem + "login-support-tools")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(loginData, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<ExecutionResult>()
                    .GetAwaiter()
                    .GetResult();
            }
            catch (FlurlHttpException apiException)
            {
                // Because the assignment above never completed, Data is written onto the locally
                // created result, not onto a server-provided one.
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Precheck two-factor is enabled.
        /// </summary>
        public ExecutionResult PrecheckTwoFactorEnabled(PrecheckTwoFactorEnabledRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                // Posts the encrypted request with the bearer token to "two-factor/precheck"; the
                // reply is decrypted as in UpdateUserInfo, and Success only means the call and
                // decryption completed, not that two-factor is on.
                var encryptResult = (urlAppDesktop + "two-factor/precheck")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Sends the encrypted request to "two-factor/disable". Success reports only that the round
        /// trip and decryption worked; whether the server actually disabled two-factor has to be
        /// read from the decrypted payload in Data.
        /// </summary>
        public ExecutionResult PostDisableTwoFactorAuthentication(PostDisableTwoFactorAuthenticationRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "two-factor/disable")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Mirror of PostDisableTwoFactorAuthentication against "two-factor/enable", with the same
        /// bearer token, cancellation token and 30-second timeout.
        /// </summary>
        public ExecutionResult PostEnableTwoFactorAuthentication(PostEnableTwoFactorAuthenticationRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "two-factor/enable")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Despite the Get prefix this sends a POST to "two-factor", because the encrypted request
        /// travels as the body.
        /// </summary>
        public ExecutionResult GetEnableTwoFactorAuthentication(GetEnableTwoFactorAuthenticationRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "two-factor")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Uses the same "two-factor" endpoint and the same call chain as
        /// GetEnableTwoFactorAuthentication; only the request type handed to Encrypt differs, so
        /// the server can tell the two apart only from the encrypted body.
        /// </summary>
        public ExecutionResult GetIsEnableTwoFactorAuthentication(GetIsEnableTwoFactorAuthenticationRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "two-factor")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        #region Email & Reactivation

        /// <summary>
        /// No Authorization header is sent here, so the encrypted body is the only data the server
        /// receives for "resend-activation"; the request's cancellation token still applies.
        /// </summary>
        public ExecutionResult ReSendActiveEmail(ResentActiveEmailRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "resend-activation")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Same token-less pattern as ReSendActiveEmail, posting to "reactivate"; the decrypted
        /// reply is returned in Data as-is.
        /// </summary>
        public ExecutionResult ReactivateAccount(ReactivateAccountRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "reactivate")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Authenticates a user via talbeMex.
        /// </summary>
        public ExecutionResult HandleLogin(LoginRequest request)
        {
            // Login posts the encrypted credentials request to "login" without a bearer token. The
            // decrypted reply is returned unchanged in Data, so any session values it holds are
            // read from there by the caller.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "login")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Refreshes an access token.
        /// </summary>
        public ExecutionResult HandleRefreshToken(RefreshTokenRequest request)
        {
            // Posts to "refresh" without a bearer token, so the request body is all the server
            // gets.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                // Passing default as the cancellation token means the caller cannot abort this
                // call; it ends only by completing, failing or reaching the 30-second timeout.
                var encryptResult = (urlAppDesktop + "refresh")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Registers a new user.
        /// </summary>
        public ExecutionResult HandleRegister(RegisterRequest request)
        {
            // Registration follows the refresh pattern: no bearer token, no caller cancellation, a
            // 30-second limit and a decrypted reply in Data.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "register")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Sends a password reset request.
        /// </summary>
        public ExecutionResult HandleForgotPassword(ForgotPasswordRequest request)
        {
            // Posts to "forgot-password" with no bearer token and a default cancellation token, so
            // it cannot be cancelled once started.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "forgot-password")
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Changes a user's password.
        /// </summary>
        public ExecutionResult HandleChangePassword(ChangePasswordRequest request)
        {
            // Unlike the other password call, this one attaches the bearer token to
            // "change-password", but it still passes default for cancellation, so only the
            // 30-second timeout bounds it.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "change-password")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        #endregion

        #region Business Logic (Parameters & Tracking)

        /// <summary>
        /// Accepts any BaseRequest, so the route segment has to be recovered from the runtime type
        /// below.
        /// </summary>
        public ExecutionResult GetParamsByType(BaseRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                // Encryption happens before the type lookup, so the whole request object is sent
                // in the body whichever branch picked the path.
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                // Type is used only when the request really is a GetParamByTypeAndNameRequest; any
                // other BaseRequest subtype, or a null Type, falls back to "default". For example
                // a GetParamByTypeAndNameRequest with Type "bank list" yields
                // ".../params/bank%20list", while a plain BaseRequest yields ".../params/default".
                string type = (request as GetParamByTypeAndNameRequest)?.Type ?? "default";

                var encryptResult = (urlAppDesktop + "params/" + Uri.EscapeDataString(type))
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Type is escaped with Uri.EscapeDataString so characters such as "/" or "?" stay inside
        /// the one path segment instead of altering the route; "a/b" becomes "a%2Fb". A null Type
        /// falls back to "default".
        /// </summary>
        public ExecutionResult GetParamByTypeAndName(GetParamByTypeAndNameRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "params/" + Uri.EscapeDataString(request.Type ?? "default"))
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Builds exactly the same "params/{type}" address as GetParamByTypeAndName for a given
        /// Type, so only the encrypted body distinguishes a lookup by code from a lookup by name.
        /// </summary>
        public ExecutionResult GetParamsByTypeAndCode(GetParamsByTypeAndCodeRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "params/" + Uri.EscapeDataString(request.Type ?? "default"))
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Retrieves current user information.
        /// </summary>
        public ExecutionResult HandleUserInformation(UserInformationRequest request)
        {
            // Posts the encrypted request with the bearer token to "me"; no caller cancellation is
            // possible because default is passed as the token.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "me")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Reports the running app version; unlike most methods here it sends neither an encrypted
        /// body nor expects an encrypted reply.
        /// </summary>
        public ExecutionResult UpdateVersionAppToDB(UpdateVersionToDbRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                // A positive AppOsType from the caller is sent unchanged; zero or a negative value
                // means the OS is detected here instead.
                var appOsTypeInt = request.AppOsType;
                if (appOsTypeInt <= 0)
                {
                    // Windows maps to AppOsType.Windows, any macOS to MacOsArmx64 whatever the
                    // processor, and every other OS to LinuxSnap. For example a request with
                    // AppOsType 0 running on macOS sends the integer value of MacOsArmx64.
                    appOsTypeInt = OperatingSystem.IsWindows()
                        ? (int)AppOsType.Windows
                        : (OperatingSystem.IsMacOS()
                            ? (int)AppOsType.MacOsArmx64
                            : (int)AppOsType.LinuxSnap);
                }

                // Only these two members are sent, not the rest of the request; the anonymous
                // object's lower-case member names become the JSON property names.
                var payLoad = new
                {
                    version = request.Version,
                    appOsType = appOsTypeInt
                };

                // PostJsonAsync serializes the payload and sets the JSON content type itself,
                // which is why no Content-Type header is added. The reply is read as a raw string
                // and stored in Data with no Decrypt step.
                var encryptResult = (urlAppDesktop + "update-version")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostJsonAsync(payLoad, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveString()
                    .GetAwaiter()
                    .GetResult();

                result.Data = encryptResult;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Sends a POST with no body to "heartbeat", so the bearer token is the only data sent. The
        /// 15-second timeout is half that of the other timed calls, and the raw reply string goes
        /// into Data undecrypted.
        /// </summary>
        public ExecutionResult TouchAppHeartbeat(BaseRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                var encryptResult = (urlAppDesktop + "heartbeat")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(15)
                    .PostAsync(null, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveString()
                    .GetAwaiter()
                    .GetResult();

                result.Data = encryptResult;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Updates current Network Type
        /// </summary>
        public ExecutionResult UpdateTypeNetwork(UpdateTypeNetworkRequest request)
        {
            // Posts the encrypted network-type request with the bearer token to "update-network"
            // under the usual 30-second limit; the caller cannot cancel it.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "update-network")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .WithTimeout(30)
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Tracking APP talbeMex
        /// </summary>
        /// <param name="request">Parameters required for the request</param>
        /// <returns>Result of the execution.</returns>
        public ExecutionResult HandleTracking1(TrackingRequest request)
        {
            // Reports a tracking event to "tracking/1"; on success Data is never assigned, so only
            // Result carries information.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                // The reply is still read and parsed as an EncryptionEntity, so a body that is not
                // JSON of that shape raises and marks the call Failed, yet the parsed value is
                // discarded. No WithTimeout is set, so the client's configured default timeout
                // applies.
                _ = (urlAppDesktop + "tracking/1")
                        .WithOAuthBearerToken(request.AccessToken)
                        .WithHeader("Content-Type", "application/json")
                        .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>()
                        .GetAwaiter()
                        .GetResult();
               
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Tracking APP talbeMex
        /// </summary>
        /// <param name="request">Parameters required for the request</param>
        /// <returns>Result of the execution.</returns>
        public ExecutionResult HandleTracking2(TrackingRequest request)
        {
            // Identical to HandleTracking1 except that it posts to "tracking/2"; the reply is
            // parsed but discarded, and Data stays unassigned on success.
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                _ = (urlAppDesktop + "tracking/2")
                        .WithOAuthBearerToken(request.AccessToken)
                        .WithHeader("Content-Type", "application/json")
                        .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>()
                        .GetAwaiter()
                        .GetResult();

                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Reads invoice billing settings from "invoice-settings" using the same URL as
        /// InvoiceBillingSettingsModify but with GET instead of POST.
        /// </summary>
        public ExecutionResult InvoiceBillingSettingsView(InvoiceBillingSettingsViewRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                // A GET with no body, so nothing is encrypted on the way out and only the reply
                // goes through Decrypt. There is no per-call timeout and no cancellation token.
                var encryptResult = (urlAppDesktop + "invoice-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .GetAsync()
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Writes the settings through a POST to the same "invoice-settings" URL the view reads
        /// with GET.
        /// </summary>
        public ExecutionResult InvoiceBillingSettingsModify(InvoiceBillingSettingsModifyRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                // The short PostStringAsync overload leaves cancellation and completion option at
                // Flurl's defaults, and no WithTimeout is set, so this call is bounded only by the
                // client's default timeout.
                var encryptResult = (urlAppDesktop + "invoice-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .PostStringAsync(requestEncrypt)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Same GET and decrypt shape as InvoiceBillingSettingsView, against
        /// "notification-settings".
        /// </summary>
        public ExecutionResult NotificationSettingsView(NotificationSettingsViewRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                var encryptResult = (urlAppDesktop + "notification-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .GetAsync()
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// POST counterpart of NotificationSettingsView on the same URL, using the short
        /// PostStringAsync overload without a per-call timeout.
        /// </summary>
        public ExecutionResult NotificationSettingsModify(NotificationSettingsModifyRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "notification-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .PostStringAsync(requestEncrypt)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// GET of "email-settings" with only the bearer token; the encrypted reply is decrypted
        /// into Data.
        /// </summary>
        public ExecutionResult EmailSettingsView(EmailSettingsViewRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                var encryptResult = (urlAppDesktop + "email-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .GetAsync()
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// POST counterpart of EmailSettingsView on the same URL; the encrypted request is the
        /// body, and there is no per-call timeout.
        /// </summary>
        public ExecutionResult EmailSettingsModify(EmailSettingsModifyRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "email-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .PostStringAsync(requestEncrypt)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// GET of "profile-settings"; as with the other view methods, no request body is encrypted
        /// and only the reply is decrypted.
        /// </summary>
        public ExecutionResult ProfileSettingsView(ProfileSettingsViewRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                var encryptResult = (urlAppDesktop + "profile-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .GetAsync()
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// POST counterpart of ProfileSettingsView on "profile-settings", following the same
        /// encrypt, post and decrypt path with no per-call timeout.
        /// </summary>
        public ExecutionResult ProfileSettingsModify(ProfileSettingsModifyRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "profile-settings")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .PostStringAsync(requestEncrypt)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Fetches live-chat messages by POSTing the encrypted request, so any filter it holds
        /// travels in the body. A default cancellation token and no WithTimeout leave only the
        /// client's default timeout to end a stalled call.
        /// </summary>
        public ExecutionResult GetMessageTechLivechat(GetMessageTechLivechatRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "get-message-tech-livechat")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Adds a live-chat message through the same encrypted POST shape as
        /// GetMessageTechLivechat. Success means the reply decrypted, and the server's answer is
        /// whatever Decrypt produced in Data.
        /// </summary>
        public ExecutionResult InsertMessageTechLivechat(InsertMessageTechLivechatRequest request)
        {
            var result = new ExecutionResult
            {
                Result = ExecutionResult.Status.Failed
            };

            try
            {
                string requestEncrypt = EncryptionHelper.Encrypt(request);
                var encryptResult = (urlAppDesktop + "insert-message-tech-livechat")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithHeader("Content-Type", "application/json")
                    .PostStringAsync(requestEncrypt, default, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                result.Data = EncryptionHelper.Decrypt(encryptResult);
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException apiException)
            {
                result.Data = apiException;
                LogException(apiException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        #endregion
    }
}
