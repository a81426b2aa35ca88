/*
 * Reshapes request objects into the JSON bodies the API takes, and rebuilds API responses into one
 * envelope with Result, ErrorCode, Message and Data. Encrypt picks a field mapping from the
 * request's runtime type and serializes it with Newtonsoft.Json. Decrypt and DecryptResponseBody
 * both send responses that carry data, an error, an apiVersion or a true success flag through
 * ToV1Envelope. ToV1Envelope checks payload keys in a fixed order to choose a mapper for image
 * creation, boot, cloning, login, fixed rental or the user profile, and otherwise builds a generic
 * envelope. Every member is static and stateless, so calls need no set order.
 */
using static SollaTro.Core.Common.ExecutionResult;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Enums.User;
using SollaTro.Core.Http;
using SollaTro.Core.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace SollaTro.Core.Helper.Request
{
    public class EncryptionHelper
    {
        /// <summary>
        /// Builds the outgoing JSON body for a request by copying its properties into an anonymous
        /// object whose property names become the JSON keys. Callers get a JSON string back, never
        /// a request object.
        /// </summary>
        public static string Encrypt(object request)
        {
            // Cases are tried top to bottom and the first type pattern that matches wins, so an
            // instance of a type derived from one of these request types gets the mapping of the
            // earliest matching case. A null request matches no type pattern and falls to the
            // default branch, where Newtonsoft writes the literal null.
            switch (request)
            {
                case LoginRequest login:
                    return JsonConvert.SerializeObject(new
                    {
                        username = login.Username,
                        password = login.Password,
                        twoFactorCode = login.TwoFactorAuthentionCode,
                        userIp = login.Ip,
                        deviceInfo = login.DeviceInformation,
                    });
                case RefreshTokenRequest refresh:
                    return JsonConvert.SerializeObject(new { refreshToken = refresh.RefreshToken });
                case CreateImageRequest create:
                    return JsonConvert.SerializeObject(new
                    {
                        imageName = create.ImageName,
                        packageId = create.PackageId,
                        os = create.OperatingSystem,
                        osVersion = create.OsVersion,
                        osBuild = create.OsBuild,
                        masterId = create.MasterId,
                        deviceInfo = create.DeviceInformation,
                    });
                case OperatingSystemViewRequest osRequest:
                    return JsonConvert.SerializeObject(new { packageId = osRequest.PackageId, deviceInfo = osRequest.DeviceInformation });
                case MasterListViewRequest masterRequest:
                    return JsonConvert.SerializeObject(new
                    {
                        packageId = masterRequest.PackageId,
                        cateId = masterRequest.CategoryId,
                        os = masterRequest.OperatingSystem,
                        osVersion = masterRequest.OsVersion,
                        osBuild = masterRequest.OsBuild,
                        deviceInfo = masterRequest.DeviceInformation,
                    });
                case RatingSubmitRequest rating:
                    return JsonConvert.SerializeObject(new
                    {
                        type = rating.Type,
                        machineId = rating.MachineId,
                        @interface = rating.Level,
                        speed = rating.Level,
                        note = rating.Note,
                        billingNote = rating.Note,
                        billingCode = rating.BillingCode,
                        interfaceAdvice = rating.SuggestionList,
                        speedAdvice = rating.SuggestionList,
                    });
                // This request carries no fields, so an empty JSON object is sent as the body.
                case CreateWebRtcSessionRequest:
                    return "{}";
                case SignalWebRtcSessionRequest signal:
                    return JsonConvert.SerializeObject(new
                    {
                        sessionId = signal.SessionId,
                        token = signal.Token,
                        kind = signal.Kind,
                        sdp = signal.Sdp,
                        candidate = signal.Candidate,
                        sdpMid = signal.SdpMid,
                        sdpMLineIndex = signal.SdpMLineIndex,
                    });
                case BootMachineRequest boot:
                    return JsonConvert.SerializeObject(new { machineId = boot.MachineId, deviceInfo = boot.DeviceInformation });
                case GetImageSizeRequest size:
                    return JsonConvert.SerializeObject(new { machineId = size.MachineId });
                case SettingsMachineRequest settings:
                    return JsonConvert.SerializeObject(new
                    {
                        machineId = settings.MachineId,
                        renameMachine = settings.NewName,
                        hardwareFixation = settings.HardwareFixation,
                        disableInternet = settings.IsDisconnectedInternet,
                        inputDiskLetter = settings.InputDriveLetter,
                        outputDiskLetter = settings.OutputDriveLetter,
                        softwareDiskLetter = settings.SoftwareDriveLetter,
                        actionAfterExpiry = settings.ActionAfterExpiry,
                    });
                case TurnOnOffLicenseRequest license:
                    // The software licence id is cast to int so it is written as a number rather
                    // than by the enum's name or underlying type handling.
                    return JsonConvert.SerializeObject(new
                    {
                        machineId = license.MachineId,
                        typeSoftwareId = (int)license.SoftwareLicenseId,
                        isEnabled = license.Enabled,
                        deviceInfo = license.DeviceInformation,
                    });
                case SchedulerMachineRequest scheduler:
                    // When startAt has a value it is always sent as UTC text with seven fraction
                    // digits and a trailing Z. An Unspecified kind is taken as already UTC and is
                    // not shifted. A Local kind is converted, so 09:00 local on a machine at UTC+7
                    // becomes 02:00 followed by the seven zero fraction digits and Z. A null
                    // StartAt is sent as JSON null.
                    return JsonConvert.SerializeObject(new
                    {
                        machineId = scheduler.MachineId,
                        type = (int)scheduler.Type,
                        status = (int)scheduler.Type,
                        isEnabled = scheduler.IsEnabled,
                        isFreeResource = scheduler.IsEnabled,
                        startAt = scheduler.StartAt is DateTime start
                            ? DateTime.SpecifyKind(start, start.Kind == DateTimeKind.Unspecified ? DateTimeKind.Utc : start.Kind).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'")
                            : null,
                        deviceInfo = scheduler.DeviceInformation,
                    });
                case ChangeServicePackageRequest changePackage:
                    return JsonConvert.SerializeObject(new { machineId = changePackage.MachineId, packageId = changePackage.PackageId });
                case FixedRentalCreateRequest fixedRental:
                {
                    // A null machine list is treated as empty. machineId then falls back to 0, and
                    // machineIds is sent as [].
                    var ids = fixedRental.ListMachineId ?? [];
                    return JsonConvert.SerializeObject(new
                    {
                        machineId = ids.Count > 0 ? ids[0] : 0,
                        machineIds = ids,
                        packageId = fixedRental.PackageId,
                        period = Math.Max(1, fixedRental.PeriodUnit),
                        timeUnit = fixedRental.Period,
                        periodUnit = fixedRental.PeriodUnit,
                        continueRunning = fixedRental.ContinueRunning,
                        campaignName = fixedRental.CampaignName
                    });
                }
                case CommonCreateRequestRequest extra:
                {
                    // The value field is worked out from the service type before serialization. It
                    // stays null when the field that type needs is unset.
                    var value = ExtraServiceValue(extra);
                    return JsonConvert.SerializeObject(new
                    {
                        type = (int)extra.Type,
                        machineId = extra.MachineId ?? 0,
                        imageThreshold = extra.ImageThreshold,
                        storageThreshold = extra.StorageThreshold,
                        ports = extra.ListPort,
                        port = extra.ListPort?.Count > 0 ? extra.ListPort[0] : 0,
                        packageId = extra.PackageId,
                        softwareLicenseId = extra.LicenseType != 0 ? (int?)extra.LicenseType : null,
                        reportIssueType = extra.IssuesType != 0 ? (int?)extra.IssuesType : null,
                        value,
                        note = extra.Note
                    });
                }
                case EnableApiTokenRequest api:
                    return JsonConvert.SerializeObject(new { isEnabled = api.IsEnable });
                case AddRemoveRestrictionsTokenRequest restriction:
                    return JsonConvert.SerializeObject(new { domainOrIp = restriction.DomainOrIp });
                case RegisterRequest register:
                    return JsonConvert.SerializeObject(new
                    {
                        username = register.Username,
                        password = register.Password,
                        email = register.Email,
                        phone = register.Phone,
                        countryCode = register.Region,
                        affiliateId = register.AffiliateId,
                        deviceInfo = register.DeviceInformation,
                    });
                case ForgotPasswordRequest forgot:
                    // The email value fills both username and email.
                    return JsonConvert.SerializeObject(new { username = forgot.Email, email = forgot.Email, deviceInfo = forgot.DeviceInformation });
                case ProfileSettingsModifyRequest profile:
                    return JsonConvert.SerializeObject(new
                    {
                        fullName = profile.FullName,
                        phone = profile.Phone,
                        birthday = profile.Birthday,
                        gender = (int?)profile.Gender,
                        profilePhoto = profile.ProfilePhoto,
                        avatar = profile.ProfilePhoto,
                        deviceInfo = profile.DeviceInformation,
                    });
                case ChangePasswordRequest password:
                    return JsonConvert.SerializeObject(new
                    {
                        currentPassword = password.OldPassword,
                        newPassword = password.NewPassword,
                        confirmPassword = password.ConfirmPassword,
                        deviceInfo = password.DeviceInformation,
                    });
                case InvoiceBillingSettingsModifyRequest invoice:
                    // Any customer type other than PERSONAL or BUSINESS is sent as 1. Both the
                    // personal and business blocks are always included, whichever type is chosen.
                    return JsonConvert.SerializeObject(new
                    {
                        customerType = invoice.CustomerType is CustomerType.PERSONAL or CustomerType.BUSINESS ? (int)invoice.CustomerType : 1,
                        personal = new
                        {
                            name = invoice.PersonalName,
                            address = invoice.PersonalAddress,
                            phone = invoice.PersonalPhone,
                            taxCode = invoice.PersonalTaxCode,
                        },
                        business = new
                        {
                            name = invoice.BusinessName,
                            address = invoice.BusinessAddress,
                            phone = invoice.BusinessPhone,
                            taxCode = invoice.BusinessTaxCode,
                        },
                    });
                case TrackingRequest tracking:
                    return JsonConvert.SerializeObject(new { eventName = tracking.Version, eventData = tracking.Data, data = tracking.Data });
                // Request types without their own case are serialized as they are, using their own
                // property names.
                default:
                    return JsonConvert.SerializeObject(request);
            }
        }

        /// <summary>
        /// Turns an already parsed response entity into envelope JSON. A null entity yields a
        /// Failed envelope with ErrorCode 0 instead of throwing.
        /// </summary>
        public static string Decrypt(EncryptionEntity data)
        {
            if (data == null)
            {
                return JsonConvert.SerializeObject(new { Result = Status.Failed, ErrorCode = 0, Message = "Empty API response." });
            }

            // Entities with data, an error or a newer-version marker are rebuilt by ToV1Envelope.
            // An entity with none of these is serialized unchanged and assumed to already be in
            // the envelope shape.
            return data.Data != null || data.Error != null || HasV2Shape(data)
                ? ToV1Envelope(data)
                : JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Parses a raw response body and returns envelope JSON only when the body is recognized.
        /// Callers must handle null, which is returned for blank text, malformed JSON, a body that
        /// parses to null, and a body with none of the recognized markers.
        /// </summary>
        public static string DecryptResponseBody(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }

            // Only JsonException is caught. A malformed body therefore gives null rather than an
            // exception, while other exception types still propagate.
            try
            {
                // A body holding the JSON literal null parses to a null entity and falls through
                // to the null return.
                var parsed = JsonConvert.DeserializeObject<EncryptionEntity>(body);
                if (parsed != null && (parsed.Data != null || parsed.Error != null || HasV2Shape(parsed)))
                {
                    return ToV1Envelope(parsed);
                }
            }
            catch (JsonException)
            {
            }

            return null;
        }

        /// <summary>
        /// A response counts as the newer shape when it names a non-blank API version or reports
        /// success, even if it has no data.
        /// </summary>
        private static bool HasV2Shape(EncryptionEntity data)
        {
            return !string.IsNullOrWhiteSpace(data.ApiVersion) || data.Success;
        }

        /// <summary>
        /// Builds the envelope in two steps. First it derives the error code and message from the
        /// error object or the success flag. Then it inspects the data payload for known keys to
        /// pick a specialized mapper.
        /// </summary>
        private static string ToV1Envelope(EncryptionEntity data)
        {
            var errorCode = 0;
            string message = string.Empty;
            // The error is read only when it is a JSON object. Any other error token leaves
            // errorCode at 0 and the message empty.
            if (data.Error is JObject error)
            {
                var code = error.Value<string>("code");
                message = MapErrorMessage(code, error.Value<string>("message"));
                errorCode = MapErrorCode(code);
            }
            else if (data.Success)
            {
                // A successful response with no error object gets the SUCCESS message. A failed
                // response with no error keeps an empty message.
                message = "SUCCESS";
            }

            // The key checks below run in order and the first hit returns. For example, a payload
            // holding both result and userName is mapped as a login and never reaches the
            // user-profile branch.
            var token = data.Data;
            if (token is JObject payload)
            {
                if (payload["createImageResult"] != null)
                {
                    return JsonConvert.SerializeObject(MapCreateImage(payload, data.Success));
                }
                // For boot, Result comes only from bootResult being 1, not from the response's
                // success flag. The raw value is passed through as ErrorCode. A null or
                // non-numeric-null bootResult reads as 0 and so fails.
                if (payload["bootResult"] != null)
                {
                    var value = payload.Value<int?>("bootResult") ?? default;
                    return JsonConvert.SerializeObject(new
                    {
                        Result = value == 1 ? Status.Success : Status.Failed,
                        ErrorCode = value,
                        Message = value == 4 ? "BALANCE_NOT_ENOUGH" : string.Empty,
                        Data = (object)null,
                    });
                }
                // Cloning follows the same rule as boot, except that value 4 is reported as
                // LIMIT_IMAGE.
                if (payload["cloneImageResult"] != null)
                {
                    var value = payload.Value<int?>("cloneImageResult") ?? default;
                    return JsonConvert.SerializeObject(new
                    {
                        Result = value == 1 ? Status.Success : Status.Failed,
                        ErrorCode = value,
                        Message = value == 4 ? "LIMIT_IMAGE" : string.Empty,
                        Data = (object)null,
                    });
                }
                // Any one of these keys is enough to treat the payload as a login or token-refresh
                // response.
                if (payload["accessToken"] != null || payload["user"] != null || payload["result"] != null)
                {
                    return JsonConvert.SerializeObject(MapLogin(payload, data.Success, errorCode, message));
                }
                // The fixed-rental payload is recognized only when fixedRental is literally true
                // and it also has a packageId or status. On success, ErrorCode is forced to 1 and
                // Message to SUCCESS, whatever the error mapping gave.
                if (payload.Value<bool?>("fixedRental") == true && (payload["packageId"] != null || payload["status"] != null))
                {
                    return JsonConvert.SerializeObject(new
                    {
                        Result = data.Success ? Status.Success : Status.Failed,
                        ErrorCode = data.Success ? 1 : errorCode,
                        Message = data.Success ? "SUCCESS" : message,
                        Data = V2DesktopPayloadMapper.Map(payload),
                    });
                }
                // A payload with both userName and id is taken as the current user's profile.
                if (payload["userName"] != null && payload["id"] != null)
                {
                    return JsonConvert.SerializeObject(MapUserMe(payload, data.Success, errorCode, message));
                }
            }

            // The generic fallback is used when no key matched, or when data is not an object (an
            // array, a scalar or null). The token is passed to V2DesktopPayloadMapper as it is.
            return JsonConvert.SerializeObject(new
            {
                Result = data.Success ? Status.Success : Status.Failed,
                ErrorCode = errorCode,
                Message = message,
                Data = V2DesktopPayloadMapper.Map(token),
            });
        }

        /// <summary>
        /// Result follows the response's success flag, while ErrorCode is the raw
        /// createImageResult. A response can therefore report Success with ErrorCode 2 and the
        /// LIMIT_IMAGE message. The machine object, when present, is mapped as Data.
        /// </summary>
        private static object MapCreateImage(JObject payload, bool success)
        {
            var value = payload.Value<int?>("createImageResult") ?? default;
            var machine = payload["machine"] as JObject;
            return new
            {
                Result = success ? Status.Success : Status.Failed,
                ErrorCode = value,
                Message = value switch { 1 => "SUCCESS", 2 => "LIMIT_IMAGE", _ => string.Empty },
                Data = machine == null ? null : V2DesktopPayloadMapper.Map(machine),
            };
        }

        /// <summary>
        /// Sorts a login payload into three outcomes: two-factor required, failure and success.
        /// Only success carries token data.
        /// </summary>
        private static object MapLogin(JObject payload, bool success, int errorCode, string message)
        {
            var value = payload.Value<int?>("result") ?? default;
            // Result 6 is checked first and always yields ErrorCode 7 with no data, even when the
            // response reports success.
            if (value == 6)
            {
                return new
                {
                    Result = Status.Failed,
                    ErrorCode = 7,
                    Message = message,
                    Data = (object)null
                };
            }

            // A missing result reads as 0, so a payload holding an accessToken but no result is
            // still treated as a failure. ErrorCode prefers the code from the error object and
            // falls back to the numeric result: success false with no error and result 3 gives
            // ErrorCode 3.
            if (!success || value != 1)
            {
                return new
                {
                    Result = Status.Failed,
                    ErrorCode = errorCode != 0 ? errorCode : MapLoginResult(value),
                    Message = message,
                    Data = (object)null
                };
            }

            // user may be absent, in which case userId and userInfo are null while the tokens are
            // still returned.
            var user = payload["user"] as JObject;
            return new
            {
                Result = Status.Success,
                ErrorCode = 1,
                Message = message,
                Data = new
                {
                    accessToken = payload.Value<string>("accessToken"),
                    refreshToken = payload.Value<string>("refreshToken"),
                    refreshTokenExpiration = payload.Value<DateTime?>("expiresAt"),
                    nats = payload["nats"],
                    userId = user?.Value<string>("id"),
                    userInfo = user == null ? null : MapUserProfile(user)
                }
            };
        }

        /// <summary>
        /// Wraps a profile payload in the envelope. Result follows the success flag, and the
        /// profile is mapped even when the response failed.
        /// </summary>
        private static object MapUserMe(JObject user, bool success, int errorCode, string message)
        {
            return new
            {
                Result = success ? Status.Success : Status.Failed,
                ErrorCode = errorCode,
                Message = message,
                Data = MapUserProfile(user)
            };
        }

        /// <summary>
        /// Reads each profile field with a default for missing keys: zero for numbers, false for
        /// isPrime, null for strings and dates, and 1 for status. Several fields try alternative
        /// key spellings in order.
        /// </summary>
        private static object MapUserProfile(JObject user)
        {
            var balance = user.Value<decimal?>("balance") ?? default;
            var extraBalance = user.Value<decimal?>("extraBalance") ?? default;
            // machineCount wins over totalImage when both are present. The same count is also
            // reported as totalMachineUsed.
            var totalMachine = user.Value<int?>("machineCount") ?? user.Value<int?>("totalImage") ?? default;
            var userName = user.Value<string>("userName");
            var email = user.Value<string>("email");
            var fullName = user.Value<string>("fullName");
            var phone = user.Value<string>("phone");
            var gender = user.Value<int?>("gender");
            var birthday = ReadBirthday(user["birthday"]);
            var isPrime = user.Value<bool?>("isPrime") ?? default;
            var countryHint = FirstCountryCode(user);
            // The region is resolved from the international flag together with the first country
            // hint found. The raw hint is also returned as countryCode.
            var region = TransferRegionPolicy.ResolveRegion(user.Value<bool?>("international"), countryHint);
            var status = user.Value<int?>("status") ?? 1;
            var totalBalance = balance;
            var totalExtraBalance = extraBalance;
            var balanceStaking = user.Value<decimal?>("balanceStaking") ?? default;
            var totalCashbackBalance = user.Value<decimal?>("totalCashbackBalance") ?? default;
            var totalMachineUsed = totalMachine;
            var imageThreshold = user.Value<int?>("imageThreshold") ?? default;
            var totalStorage = user.Value<long?>("totalStorage") ?? default;
            var storageThreshold = user.Value<long?>("storageThreshold") ?? default;
            var totalStorageY = user.Value<long?>("totalStorageY") ?? default;
            // storageYThreshold is tried before storageThresholdY.
            var storageThresholdY = user.Value<long?>("storageYThreshold") ?? user.Value<long?>("storageThresholdY") ?? default;
            var totalRecharged = user.Value<double?>("recharged") ?? default;
            var totalRechargeCount = user.Value<int?>("rechargeCount") ?? default;
            var classifyId = user.Value<int?>("classifyId") ?? default;
            // The avatar comes from the first non-null of profilePhoto, avatar and photoUrl.
            var avatar = user.Value<string>("profilePhoto") ?? user.Value<string>("avatar") ?? user.Value<string>("photoUrl");
            var affiliateId = user.Value<string>("affiliateId") ?? user.Value<string>("AffiliateId");
            // When the server sends no warning flag, the low-balance warning is computed locally
            // as the sum of both balances being under 2. For example, 1.5 plus 0.4 gives 1.9, so
            // the warning is shown.
            var lowBalance = user.Value<bool?>("isShowWarningLowBalance") ?? (balance + extraBalance < 2m);
            var minDeposit = user.Value<decimal?>("minAmountToPrimeUser") ?? 0m;
            var expiredRequestDownload = ReadBirthday(user["expiredRequestDownload"]);
            // The output keys are camelCase except IsShowWarningLowBalance, which keeps a leading
            // capital.
            return new
            {
                userName,
                email,
                fullName,
                phone,
                gender,
                birthday,
                isPrime,
                countryCode = countryHint,
                region,
                status,
                totalBalance,
                totalExtraBalance,
                balanceStaking,
                totalCashbackBalance,
                totalMachineUsed,
                imageThreshold,
                totalStorage,
                storageThreshold,
                totalStorageY,
                storageThresholdY,
                totalRecharged,
                totalRechargeCount,
                classifyId,
                avatar,
                affiliateId,
                IsShowWarningLowBalance = lowBalance,
                minAmountToPrimeUser = minDeposit,
                expiredRequestDownload,
                registerAt = user.Value<long?>("registerAt") ?? default,
                objectStorageProvider = user.Value<string>("objectStorageProvider"),
            };
        }

        /// <summary>
        /// Returns the first non-null of the four keys, trying countryCode, CountryCode, region and
        /// Region in that order. An empty string counts as found and stops the search. The result
        /// is null when all four are missing.
        /// </summary>
        private static string FirstCountryCode(JObject user)
        {
            return user.Value<string>("countryCode")
                ?? user.Value<string>("CountryCode")
                ?? user.Value<string>("region")
                ?? user.Value<string>("Region");
        }

        /// <summary>
        /// Passes login result codes through unchanged except that 6 becomes 7. Unknown values are
        /// returned as they are.
        /// </summary>
        private static int MapLoginResult(int v2)
        {
            return v2 switch
            {
                1 => 1,
                2 => 2,
                3 => 3,
                4 => 4,
                5 => 5,
                6 => 7,
                _ => v2
            };
        }

        /// <summary>
        /// Accepts a date token, Unix time as an integer, or parseable text. Null, undefined and
        /// unparseable text all give null.
        /// </summary>
        private static DateTime? ReadBirthday(JToken token)
        {
            if (token == null || token.Type is JTokenType.Null or JTokenType.Undefined)
            {
                return null;
            }

            if (token.Type == JTokenType.Date)
            {
                return token.Value<DateTime>();
            }

            if (token.Type == JTokenType.Integer)
            {
                var raw = token.Value<long>();
                // Integers above 10000000000 are read as milliseconds and smaller ones as seconds.
                // So 1700000000 is taken as seconds and 1700000000000 as milliseconds, and both
                // give a UTC DateTime.
                return raw > 10000000000L
                    ? DateTimeOffset.FromUnixTimeMilliseconds(raw).UtcDateTime
                    : DateTimeOffset.FromUnixTimeSeconds(raw).UtcDateTime;
            }

            // Text is parsed with DateTime.TryParse using the current culture, so the same string
            // can parse differently or fail on machines with other culture settings.
            return DateTime.TryParse(token.ToString(), out var parsed) ? parsed : null;
        }

        /// <summary>
        /// Collapses several rental error codes into the message keys BALANCE_NOT_ENOUGH or
        /// MACHINE_NOT_AVAILABLE. Any other code, including null, keeps the server's message, or an
        /// empty string when that is null.
        /// </summary>
        private static string MapErrorMessage(string code, string message)
        {
            return code switch
            {
                "rental.balance_not_enough" => "BALANCE_NOT_ENOUGH",
                "rental.machine_not_found" => "MACHINE_NOT_AVAILABLE",
                "rental.forbidden" => "MACHINE_NOT_AVAILABLE",
                "rental.invalid_state" => "MACHINE_NOT_AVAILABLE",
                "rental.no_machine_availability" => "MACHINE_NOT_AVAILABLE",
                _ => message ?? string.Empty,
            };
        }

        /// <summary>
        /// Gives the single value field for a create request, taken from whichever input the
        /// service type needs. It is null when that input is missing or zero. For example,
        /// OPEN_PORT with ports [80, 443] gives "80,443", and EXPAND_IMAGE_THRESHOLD with a
        /// threshold of 0 gives null.
        /// </summary>
        private static string ExtraServiceValue(CommonCreateRequestRequest extra)
        {
            return extra.Type switch
            {
                Enums.Rental.ExtraService.ExtraServiceType.EXPAND_IMAGE_THRESHOLD when extra.ImageThreshold > 0 => extra.ImageThreshold.ToString(),
                Enums.Rental.ExtraService.ExtraServiceType.EXPAND_STORAGE_THRESHOLD when extra.StorageThreshold > 0 => extra.StorageThreshold.ToString(),
                Enums.Rental.ExtraService.ExtraServiceType.OPEN_PORT when extra.ListPort?.Count > 0 => string.Join(",", extra.ListPort),
                Enums.Rental.ExtraService.ExtraServiceType.HARDWARE_CHANGE when !string.IsNullOrWhiteSpace(extra.PackageId) => extra.PackageId,
                Enums.Rental.ExtraService.ExtraServiceType.LICENSE when extra.LicenseType != 0 => ((int)extra.LicenseType).ToString(),
                Enums.Rental.ExtraService.ExtraServiceType.REPORT_ISSUES when extra.IssuesType != 0 => ((int)extra.IssuesType).ToString(),
                _ => null
            };
        }

        /// <summary>
        /// Maps server error codes to numeric ErrorCode values. The numbers are reused across
        /// domains, so 2 stands for both auth.email_not_verified and rental.balance_not_enough and
        /// is meaningful only together with the request that was made. Unknown or null codes map to
        /// 0.
        /// </summary>
        private static int MapErrorCode(string code)
        {
            return code switch
            {
                "auth.need_two_factor" => 7,
                "auth.wrong_password" => 3,
                "auth.account_not_exist" => 5,
                "auth.blocked" => 4,
                "auth.disabled" => 6,
                "auth.invalid_refresh" => 5,
                "auth.email_not_verified" => 2,
                "auth.invalid_two_factor" => 8,
                "auth.account_exists" => 2,
                "auth.email_exists" => 3,
                "auth.weak_password" => 4,
                "auth.email_not_exist" => 2,
                "rental.balance_not_enough" => 2,
                "rental.machine_not_found" => 3,
                "rental.forbidden" => 3,
                "catalog.invalid_value" => 1,
                "catalog.extra_service_already_exists" => 2,
                "rental.invalid_state" => 5,
                _ => 0
            };
        }
    }
}
