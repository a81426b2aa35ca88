/*
 * Converts loosely shaped JSON from a newer HTTP API into the PascalCase layout the desktop client
 * reads. Map is the general entry point. It looks at the property names of an object, or of the
 * first object in an array, runs an ordered chain of Is* detectors, and passes the token to the
 * matching Map* builder. Payloads that no detector claims come back unchanged. List results may be
 * wrapped in a Data/PagingItem or Data/Pagination envelope with a row count. Shared helpers (Has,
 * Str, FirstText, TokenOr, Date, Int, Bool) give every builder the same null handling and fallback
 * order, and no method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SollaTro.Core.Enums.Notifications;

namespace SollaTro.Core.Http;

/// <summary>
/// Property lookups use JObject's indexer, which matches names exactly, so detectors and builders
/// list camelCase and PascalCase spellings separately wherever both can arrive.
/// </summary>
public static class V2DesktopPayloadMapper
{
    /// <summary>
    /// Dispatch is by shape, not by endpoint: the first detector that matches decides the output.
    /// Several detectors overlap, so their order is part of the behaviour, and moving a check can
    /// reroute payloads that satisfy two detectors.
    /// </summary>
    public static JToken Map(JToken? payload)
    {
        // A null reference and JSON null or undefined tokens are handed back as they are, so
        // callers see null rather than an empty list or object.
        if (payload is null || payload.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return payload;
        }

        if (payload is JArray array)
        {
            // An empty array has no first row to classify, so it stays a bare empty array, even
            // for endpoints whose non-empty result would be wrapped in a paging envelope.
            if (array.Count == 0)
            {
                return array;
            }

            // Arrays of scalars, or arrays whose first element is not an object, are returned as
            // is; later elements are never inspected.
            if (array[0] is not JObject first)
            {
                return array;
            }

            // Only the first row is classified, and the whole array goes through that row's
            // builder. OfType drops non-object elements, so the output can be shorter than the
            // input. For example, a first row with status and packageId is taken as a machine here
            // before IsPackage is ever tried.
            if (IsShutdownCommand(first)) return new JArray(array.OfType<JObject>().Select(MapShutdownCommand));
            if (IsChatConversation(first)) return new JArray(array.OfType<JObject>().Select(MapChatConversation));
            if (IsChatMessage(first)) return new JArray(array.OfType<JObject>().Select(MapChatMessage));
            if (IsMachine(first)) return new JArray(array.OfType<JObject>().Select(MapMachine));
            // Package availability rows map one-to-one, while raw server rows at IsServerReport
            // are grouped and counted. This check comes first so that rows carrying package names
            // and counts are not regrouped.
            if (IsPackageServerReport(first)) return MapPackageServerReport(array);
            if (IsPackage(first)) return new JArray(array.OfType<JObject>().Select(MapPackage));
            // Notification, billing, transaction, extra-service and creditback lists are wrapped
            // by Paged, whose OutRowsNumber is the row count because a bare array carries no
            // server total.
            if (IsNotification(first)) return Paged(array.OfType<JObject>().Select(MapNotification));
            if (IsBilling(first)) return Paged(array.OfType<JObject>().Select(MapBilling));
            if (IsTransaction(first)) return Paged(array.OfType<JObject>().Select(MapTransaction));
            if (IsSnapshot(first)) return new JArray(array.OfType<JObject>().Select(MapSnapshot));
            if (IsServerReport(first)) return MapServerReport(array);
            if (IsRechargeAmount(first)) return new JArray(array.OfType<JObject>().Select(MapRechargeAmount));
            if (IsParameter(first)) return new JArray(array.OfType<JObject>().Select(MapParameter));
            if (IsPromotion(first)) return new JArray(array.OfType<JObject>().Select(MapPromotionInfo));
            if (IsVoucher(first)) return new JArray(array.OfType<JObject>().Select(MapVoucher));
            if (IsSurvey(first)) return new JArray(array.OfType<JObject>().Select(MapSurvey));
            if (IsExtraService(first)) return Paged(array.OfType<JObject>().Select(MapExtraService));
            // Payment-method rows are matched only so that later detectors cannot claim them, and
            // they pass through with their original property names.
            if (IsPaymentMethod(first)) return array;
            if (IsStakingPolicyTier(first)) return new JArray(array.OfType<JObject>().Select(MapStakingPolicyTier));
            if (IsStakingCampaign(first)) return new JArray(array.OfType<JObject>().Select(MapStakingCampaign));
            // Staking transactions use a Pagination envelope rather than the PagingItem key of the
            // Paged lists above.
            if (IsStakingTransaction(first)) return PagedAsPagination(array.OfType<JObject>().Select(MapStakingTransaction));
            if (IsCreditbackHistory(first)) return Paged(array.OfType<JObject>().Select(MapCreditbackHistory));
            if (IsMaster(first)) return new JArray(array.OfType<JObject>().Select(MapMaster));
            if (IsOperatingSystem(first)) return new JArray(array.OfType<JObject>().Select(MapOperatingSystem));
            if (IsSoftwareLicense(first)) return new JArray(array.OfType<JObject>().Select(MapSoftwareLicense));
            if (IsRemoteGateway(first)) return new JArray(array.OfType<JObject>().Select(MapRemoteGateway));
            // IsNamedItem is the loosest test and comes last. An array that matches nothing falls
            // past the object checks, which an array cannot pass, and is returned unchanged.
            if (IsNamedItem(first)) return new JArray(array.OfType<JObject>().Select(MapNamedItem));
        }

        if (payload is JObject obj)
        {
            // A notification page is recognised by items plus unseenCount and is tested before the
            // generic page checks, which need only items and a total. A missing total falls back
            // to the number of mapped rows.
            if (obj["items"] is JArray items && obj["unseenCount"] is not null)
            {
                var data = new JArray(items.OfType<JObject>().Select(MapNotification));
                return new JObject
                {
                    ["Data"] = data,
                    ["PagingItem"] = new JObject { ["OutRowsNumber"] = obj["total"] ?? data.Count },
                    ["UnseenCount"] = obj["unseenCount"] ?? 0
                };
            }
            // Drive listings are identified by an itemsArr array and are caught before any
            // items-based page check.
            if (IsSoftwareXDrive(obj)) return MapSoftwareXDrive(obj);
            // Billing pages are tried before transaction pages. A page whose items hold no object
            // has no first row to reject, so TryMapPagedBilling claims it; for example
            // {"items":[],"total":0} becomes an empty billing page, and the later page checks only
            // ever see non-empty pages.
            if (TryMapPagedBilling(obj, out var paged)) return paged;
            if (TryMapPagedTransaction(obj, out var pagedTx)) return pagedTx;
            // A creditback history page: its rows with the server's total.
            if (obj["items"] is JArray creditbacks && obj["total"] is not null && creditbacks.OfType<JObject>().FirstOrDefault() is { } creditback && IsCreditbackHistory(creditback) && !IsStakingHistoryPage(obj))
                return Paged(creditbacks.OfType<JObject>().Select(MapCreditbackHistory), obj.Value<int?>("total"));
            // Single objects reuse the list builders; a machine is returned unwrapped.
            if (IsMachine(obj)) return MapMachine(obj);
            // Connection details for one remote session are wrapped in a one-element array, unlike
            // most single-object results.
            if (IsRemoteDesktop(obj)) return new JArray { MapRemoteDesktop(obj) };
            if (IsSnapshotCondition(obj)) return MapSnapshotCondition(obj);
            // A small object with enabled and at most two properties reduces to its enabled value.
            // The property cap keeps larger settings objects that also have enabled out of this
            // branch.
            if (IsDemoImage(obj)) return obj["enabled"] ?? obj["Enabled"] ?? obj;
            // Invoice downloads reduce to the payload token itself, because the detector requires
            // payload to be present.
            if (IsInvoiceFile(obj)) return obj["payload"] ?? obj["Payload"] ?? JValue.CreateString(string.Empty);
            if (IsTwoFactor(obj)) return MapTwoFactor(obj);
            // Port availability becomes the integer 1 only when available reads as true, and 0
            // otherwise.
            if (IsPortAvailability(obj)) return obj.Value<bool?>("available") == true ? 1 : 0;
            // Staking balance and creditback summary objects reduce to one number, defaulting to
            // 0.
            if (IsStakingBalance(obj)) return obj["balance"] ?? 0;
            // Summary and highlight differ only by recentCount. The summary detector excludes that
            // key, so a highlight still reaches the next check.
            if (IsCreditbackSummary(obj)) return obj["total"] ?? 0;
            if (IsCreditbackHighlight(obj)) return MapCreditbackHighlight(obj);
            // A creditback estimate is wrapped in a one-element array.
            if (IsCreditbackEstimate(obj)) return new JArray { MapCreditbackEstimate(obj) };
            if (IsDashboard(obj)) return MapDashboard(obj);
            if (IsPaymentQuote(obj)) return MapPaymentQuote(obj);
            // An object with fee, total and amount goes to the quote even if it also has
            // checkoutUrl, because the quote is checked first.
            if (IsPaymentConditional(obj)) return MapPaymentConditional(obj);
            if (IsPaymentSession(obj)) return MapPaymentSession(obj);
            if (IsDeveloperApi(obj)) return MapDeveloperApi(obj);
            if (IsInvoiceSettings(obj)) return MapInvoiceSettings(obj);
            if (IsNotificationSettings(obj)) return MapNotificationSettings(obj);
            if (IsEmailSettings(obj)) return MapEmailSettings(obj);
            // Staking history pages are kept out of the creditback page check by their stakingPage
            // marker, and they map into a Pagination envelope rather than PagingItem.
            if (IsStakingHistoryPage(obj)) return MapStakingHistoryPage(obj);
            // Any policy or activeUntil object maps to the fixed one-tier list built by
            // MapStakingPolicyList.
            if (IsStakingPolicyOrTime(obj)) return MapStakingPolicyList(obj);
            if (IsWallet(obj)) return MapWallet(obj);
            if (IsImageSize(obj)) return MapImageSize(obj);
        }

        // Unrecognised objects, and arrays no detector matched, return as received, with their
        // original casing.
        return payload;
    }

    /// <summary>
    /// Used when the caller already knows the body holds promotions, so no detection runs. An array
    /// maps each object, a single object becomes a one-element array, and anything else, null
    /// included, becomes an empty array.
    /// </summary>
    public static JToken MapPromotionInfos(JToken? payload)
    {
        if (payload is JArray array)
        {
            return new JArray(array.OfType<JObject>().Select(MapPromotionInfo));
        }

        if (payload is JObject single)
        {
            return new JArray { MapPromotionInfo(single) };
        }

        return new JArray();
    }

    public static JObject? MapPromotionPopup(JToken? payload)
    {
        // Only the first object of an array is used and later rows are ignored; null or non-object
        // input gives null.
        JObject? row = payload is JArray array
            ? array.OfType<JObject>().FirstOrDefault()
            : payload as JObject;
        return row is null ? null : MapPromotionPopupObject(row);
    }

    public static JToken MapVouchers(JToken? payload)
    {
        // Anything other than an array, including a single voucher object, yields an empty array.
        if (payload is not JArray array)
        {
            return new JArray();
        }

        return new JArray(array.OfType<JObject>().Select(MapVoucher));
    }

    public static JToken MapSurveys(JToken? payload)
    {
        // Same rule as MapVouchers: input that is not an array gives an empty array.
        if (payload is not JArray array)
        {
            return new JArray();
        }

        return new JArray(array.OfType<JObject>().Select(MapSurvey));
    }

    /// <summary>
    /// Detectors test which keys are present with a non-null value (see Has). They add exclusions
    /// such as canBoot so that a machine row is not taken for a lighter shape. A conversation needs
    /// id plus lastMessage or lastActivityAt and must lack message keys such as body and
    /// conversationId.
    /// </summary>
    private static bool IsChatConversation(JObject o) => Has(o, "id") && (Has(o, "lastMessage") || Has(o, "lastActivityAt")) && !Has(o, "canBoot") && !Has(o, "body") && !Has(o, "conversationId") && !Has(o, "gpuCount");
    /// <summary>
    /// Messages are told apart from conversations by body plus conversationId, the very keys the
    /// conversation detector excludes.
    /// </summary>
    private static bool IsChatMessage(JObject o) => Has(o, "body") && Has(o, "conversationId") && !Has(o, "canBoot") && !Has(o, "gpuCount") && !Has(o, "amountCharged");
    /// <summary>
    /// status alone is not enough; one of the machine-only keys must come with it.
    /// </summary>
    private static bool IsMachine(JObject o) => Has(o, "status") && (Has(o, "canBoot") || Has(o, "bootReady") || Has(o, "imageState") || Has(o, "packageId"));
    /// <summary>
    /// Rows with availableUbuntuSupport are availability reports, not packages. A bare pricing key
    /// counts only without status, since machine rows can also carry pricing.
    /// </summary>
    private static bool IsPackage(JObject o) => !Has(o, "availableUbuntuSupport") && !Has(o, "AvailableUbuntuSupport") && (Has(o, "gpuCount") || Has(o, "gpuCode") || Has(o, "pricingUnit") || (Has(o, "pricing") && !Has(o, "status")));
    /// <summary>
    /// amountCharged alone marks a billing row. Otherwise the row needs a start, an end and a
    /// machineId without a name, which keeps snapshots (machineId plus name) out.
    /// </summary>
    private static bool IsBilling(JObject o) => Has(o, "amountCharged") || (Has(o, "startedAt") && Has(o, "endedAt") && Has(o, "machineId") && !Has(o, "name"));
    /// <summary>
    /// Excluding machineId keeps billing rows that carry an amount from being read as wallet
    /// transactions.
    /// </summary>
    private static bool IsTransaction(JObject o) => Has(o, "transactionId") && (Has(o, "amount") || Has(o, "balanceAfter") || Has(o, "paymentMethodId")) && !Has(o, "canBoot") && !Has(o, "machineId");
    /// <summary>
    /// notificationId alone satisfies both halves of the test. banner is excluded so that
    /// promotions with a title are not read as notifications.
    /// </summary>
    private static bool IsNotification(JObject o) => (Has(o, "notificationId") || Has(o, "title")) && (Has(o, "read") || Has(o, "body") || Has(o, "seen") || Has(o, "notificationId") || Has(o, "category")) && !Has(o, "canBoot") && !Has(o, "banner");
    /// <summary>
    /// Each key is checked in both casings. readyForBoot, ipAddress and canBoot belong to single
    /// server or machine rows and disqualify the row.
    /// </summary>
    private static bool IsPackageServerReport(JObject o) => (Has(o, "availableUbuntuSupport") || Has(o, "AvailableUbuntuSupport") || ((Has(o, "packageDescription") || Has(o, "PackageDescription") || Has(o, "packageName") || Has(o, "PackageName")) && (Has(o, "available") || Has(o, "Available") || Has(o, "total") || Has(o, "Total")))) && (Has(o, "package") || Has(o, "Package") || Has(o, "packageName") || Has(o, "PackageName")) && !Has(o, "readyForBoot") && !Has(o, "ipAddress") && !Has(o, "canBoot");
    private static bool IsSnapshot(JObject o) => Has(o, "machineId") && Has(o, "name") && !Has(o, "canBoot") && !Has(o, "gpuCount") && !Has(o, "amountCharged");
    /// <summary>
    /// readyForBoot alone is enough. Otherwise the row needs available, online, and an ipAddress or
    /// name.
    /// </summary>
    private static bool IsServerReport(JObject o) => Has(o, "readyForBoot") || (Has(o, "available") && Has(o, "online") && (Has(o, "ipAddress") || Has(o, "name")) && !Has(o, "canBoot"));
    private static bool IsRemoteDesktop(JObject o) => (Has(o, "address") || Has(o, "fileName") || Has(o, "content")) && Has(o, "port") && !Has(o, "canBoot");
    private static bool IsSnapshotCondition(JObject o) => Has(o, "allowed") || Has(o, "allowedCreated");
    /// <summary>
    /// The two-property cap means {"enabled":true,"id":5} qualifies, while a third key disqualifies
    /// it.
    /// </summary>
    private static bool IsDemoImage(JObject o) => Has(o, "enabled") && o.Properties().Count() <= 2 && !Has(o, "machineId") && !Has(o, "token") && !Has(o, "secret") && !Has(o, "qrUri") && !Has(o, "restrictions");
    private static bool IsInvoiceFile(JObject o) => Has(o, "payload") && (Has(o, "fileName") || Has(o, "transactionCode"));
    private static bool IsRechargeAmount(JObject o) => Has(o, "amountFrom") && !Has(o, "canBoot") && !Has(o, "transactionId");
    /// <summary>
    /// amountFrom is excluded so that recharge tiers, which are checked earlier, are never re-read
    /// as parameters.
    /// </summary>
    private static bool IsParameter(JObject o) => Has(o, "name") && Has(o, "value") && (Has(o, "code") || Has(o, "type")) && !Has(o, "amountFrom") && !Has(o, "canBoot");
    /// <summary>
    /// amountFrom is excluded for the same reason.
    /// </summary>
    private static bool IsPromotion(JObject o) => (Has(o, "title") || Has(o, "imageUrl")) && (Has(o, "banner") || Has(o, "popup") || Has(o, "platformId")) && !Has(o, "amountFrom");
    private static bool IsVoucher(JObject o) => Has(o, "code") && (Has(o, "redeemed") || Has(o, "amount")) && !Has(o, "title");
    private static bool IsSurvey(JObject o) => Has(o, "text") && (Has(o, "refId") || Has(o, "platformId")) && !Has(o, "title");
    /// <summary>
    /// Extra-service requests are recognised by any of their type-specific keys, or by a generic
    /// type plus a request field. The leading exclusions keep machines, packages and transactions
    /// out.
    /// </summary>
    private static bool IsExtraService(JObject o) => !Has(o, "canBoot") && !Has(o, "packageId") && !Has(o, "gpuCount") && !Has(o, "transactionId")
        && (Has(o, "extraServiceId") || Has(o, "licenseKind") || Has(o, "issueKind")
            || Has(o, "imageThreshold") || Has(o, "storageThreshold") || Has(o, "serviceDetails")
            || (Has(o, "type") && (Has(o, "port") || Has(o, "ports") || Has(o, "machineId") || Has(o, "note") || Has(o, "status"))));

    private static JObject MapChatConversation(JObject src)
    {
        // Activity time falls back to updatedAt, then createdAt, and fills the other two
        // timestamps when they are missing. A conversation with only createdAt therefore gets the
        // same value in all three.
        var updatedAt = Date(src, "lastActivityAt") ?? Date(src, "updatedAt") ?? Date(src, "createdAt");
        return new JObject
        {
            ["Id"] = FirstText(src, "id") ?? src["id"],
            ["Status"] = src["status"] ?? 0,
            ["ContactId"] = src["contactId"],
            ["AssigneeId"] = src["assigneeId"],
            ["CreatedAt"] = Date(src, "createdAt") ?? updatedAt,
            ["UpdatedAt"] = Date(src, "updatedAt") ?? updatedAt,
            ["LastActivityAt"] = updatedAt,
            ["LastMessage"] = FirstText(src, "lastMessage") ?? string.Empty,
            ["IsChooseConversation"] = false
        };
    }

    private static JObject MapChatMessage(JObject src)
    {
        // The id is kept as an int. Integer tokens are read directly and numeric text such as "42"
        // is parsed; any other value, or a missing id, leaves Id null.
        int? id = null;
        var rawId = src["id"];
        if (rawId is not null && rawId.Type == JTokenType.Integer)
        {
            id = rawId.Value<int>();
        }
        else if (int.TryParse(rawId?.ToString(), out var parsed))
        {
            id = parsed;
        }

        return new JObject
        {
            ["Id"] = id,
            ["Content"] = FirstText(src, "body", "content") ?? string.Empty,
            ["MessageType"] = src["messageType"] ?? 0,
            ["SenderId"] = src["senderId"],
            ["Status"] = src["status"] ?? 0,
            ["CreatedAt"] = Date(src, "createdAt"),
            ["IsUser"] = src.Value<bool?>("isUser") ?? false,
            ["Attachments"] = src["attachments"] ?? new JArray()
        };
    }

    private static JObject MapMachine(JObject src)
    {
        // deviceName prefers computerName over name and is written to both DeviceName and
        // ComputerName.
        var deviceName = Str(src, "computerName") ?? Str(src, "name");
        var packageName = Str(src, "packageName");
        var startTime = Date(src, "startTime");
        var endTime = Date(src, "endTime");
        // Fixed-rental bounds accept either naming, and missing ones stay null.
        var fixedStart = Date(src, "fixedRentalStartTime") ?? Date(src, "startDate");
        var fixedEnd = Date(src, "fixedRentalEndTime") ?? Date(src, "endDate");
        // The SSH port and the server id are later written as strings, whatever their JSON type.
        var sshPort = src["remoteSshPort"] ?? src["sshPort"];
        var serverId = src["serverId"];
        var loadingProgress = src["loadingProgress"] ?? 0;
        var status = src.Value<int?>("status");
        var bootReady = src.Value<bool?>("bootReady") ?? false;
        var userShutdown = src.Value<bool?>("userShutdown");
        var commandCode = src.Value<int?>("commandCode");
        // Shutdown is pending when the user asked for it, commandCode is 2, or status is 13,
        // except when status is 13 and bootReady is true. Examples: status 13 with bootReady false
        // gives true; status 13 with bootReady true gives false even if userShutdown is true;
        // status 2 with commandCode 2 gives true.
        var haveCommandShutdown = !(status == 13 && bootReady) && (userShutdown == true || commandCode == 2 || status == 13);

        // A key that is present with a JSON null value returns a null token, not a C# null, so the
        // ?? defaults here apply only to absent keys. Absent fields get fixed defaults, for
        // example Status 6, OperatingSystem 1, ServiceType 1 and drive letters Z, Y and X.
        // PackageName falls back to the packageId text.
        return new JObject
        {
            ["Id"] = src["id"],
            ["Name"] = src["name"],
            ["DeviceName"] = deviceName,
            ["ComputerName"] = deviceName,
            ["Status"] = src["status"] ?? 6,
            ["OperatingSystem"] = src["operatingSystem"] ?? 1,
            ["OsVersion"] = FirstText(src, "osVersion"),
            ["BootReady"] = src.Value<bool?>("bootReady") ?? false,
            ["CanClone"] = src["canClone"] ?? false,
            ["StartTime"] = startTime,
            ["EndTime"] = endTime,
            ["StartTimeProcessing"] = Date(src, "loadingTime"),
            ["BootStep"] = src["bootStep"] ?? 0,
            ["LoadingProgress"] = loadingProgress,
            ["EstimatedTimeBooting"] = src["estimatedTimeBooting"] ?? 0,
            ["EstimatedTimeShuttingDown"] = src["estimatedTimeShuttingDown"] ?? 0,
            ["CreatedAt"] = Date(src, "createdAt"),
            ["LastActivatedAt"] = Date(src, "lastActivatedAt"),
            ["FixedRental"] = src["fixedRental"] ?? false,
            ["ContinueRunning"] = src.Value<bool?>("continueRunning") ?? false,
            ["StartDate"] = fixedStart,
            ["EndDate"] = fixedEnd,
            ["PendingRentalPeriod"] = src["pendingRentalPeriod"] ?? 0,
            ["PendingRentalUnits"] = src["pendingRentalUnits"] ?? 0,
            ["IpAddress"] = src["ipAddress"],
            ["RemoteUser"] = src["remoteUser"] ?? src["userName"],
            ["RemotePassword"] = src["remotePassword"],
            ["RemoteAddress"] = src["remoteAddress"],
            ["RemotePort"] = src["remotePort"] ?? 0,
            ["LocalPort"] = src["localPort"] ?? 0,
            ["SshPort"] = sshPort?.ToString(),
            ["ServerId"] = serverId?.ToString(),
            ["ServiceType"] = src["serviceKind"] ?? src["serviceType"] ?? 1,
            ["PackageId"] = src["packageId"],
            ["PackageName"] = packageName ?? Str(src, "packageId"),
            ["PackageDescription"] = src["packageDescription"] ?? src["description"],
            ["MasterName"] = Str(src, "masterImageName") ?? Str(src, "masterName"),
            ["MasterDescription"] = Str(src, "masterDescription") ?? Str(src, "masterImageName") ?? Str(src, "masterName"),
            ["MinimumBoot"] = src["packageMinimumBoot"] ?? src["minimumBoot"] ?? 0,
            ["PriceHour"] = src["priceHour"] ?? src["pricing"] ?? 0,
            ["PriceThreeHour"] = src["priceThreeHour"] ?? 0,
            ["PriceSixHour"] = src["priceSixHour"] ?? 0,
            ["PriceDay"] = src["priceDay"] ?? 0,
            ["PriceWeek"] = src["priceWeek"] ?? 0,
            ["PriceMonth"] = src["priceMonth"] ?? src["pricingMonth"] ?? 0,
            ["NumberCard"] = src["gpuCount"] ?? src["numberCard"] ?? 0,
            ["DetailGraphic"] = src["gpuCode"] ?? src["detailGraphic"],
            ["DetailChipset"] = FirstText(src, "cpu", "detailCpu", "detailChipset"),
            ["Microarchitecture"] = FirstText(src, "microArchitecture", "microarchitecture"),
            ["VhdxLength"] = src["vhdxLength"] ?? 0,
            ["IsMachineOnline"] = src["online"] ?? src["isMachineOnline"] ?? false,
            ["IsDisconnectedInternet"] = src["internetDisabled"] ?? src["isDisconnectedInternet"] ?? false,
            ["HardwareFixation"] = src["hardwareFixation"] ?? src["fixedMac"] ?? false,
            ["SoftwareLicenseId"] = src["softwareLicenseId"] ?? 0,
            ["SoftwareLicenseEnabled"] = src["softwareLicenseEnabled"] ?? false,
            ["SchedulerMachineShutdownMachineEnabled"] = src["schedulerMachineShutdownMachineEnabled"] ?? false,
            ["SchedulerMachineShutdownMachineStartAt"] = Date(src, "schedulerMachineShutdownMachineStartAt"),
            ["InputDriveLetter"] = FirstText(src, "inputDriveLetter") ?? "Z",
            ["OutputDriveLetter"] = FirstText(src, "outputDriveLetter") ?? "Y",
            ["SoftwareDriveLetter"] = FirstText(src, "softwareDriveLetter") ?? "X",
            ["HaveCommandShutdown"] = haveCommandShutdown,
            ["RentByHour"] = src["rentByHour"] ?? true,
            ["UserId"] = src["userId"],
            ["Uptime"] = src["upTimeSeconds"] ?? 0
        };
    }

    private static JObject MapPackage(JObject src)
    {
        // StructuredName prefers non-blank structuredName text, else the raw name token; Name
        // itself always comes from name.
        var name = FirstText(src, "structuredName") ?? src["name"];
        // DetailGraphic takes the first non-blank value of detailGraphic and gpuCode.
        var graphic = FirstText(src, "detailGraphic") ?? FirstText(src, "gpuCode");
        // TokenOr keeps the source token's JSON type, while FirstText always yields a string.
        // Defaults apply only when every listed key is absent or JSON null.
        return new JObject
        {
            ["Id"] = src["id"],
            ["Name"] = src["name"],
            ["Description"] = src["description"],
            ["StructuredName"] = name,
            ["NumberCard"] = src["gpuCount"] ?? 0,
            ["DetailGraphic"] = graphic,
            ["DetailCpu"] = TokenOr(src, "cpu", "detailCpu"),
            ["DetailMemory"] = TokenOr(src, "memory", "detailMemory"),
            ["DetailStorage"] = TokenOr(src, "storage", "detailStorage"),
            ["DetailSupport"] = TokenOr(src, "detailSupport"),
            ["Microarchitecture"] = TokenOr(src, "microArchitecture", "microarchitecture"),
            ["SupportSoftware"] = TokenOr(src, "supportedSoftware", "supportSoftware"),
            ["Nvlink"] = TokenOr(src, "nvLink", "nvlink") ?? false,
            ["NvlinkAvailable"] = TokenOr(src, "nvLinkInstalled", "nvlinkAvailable", "nvlinkInstalled") ?? false,
            ["PriceHour"] = TokenOr(src, "priceHour", "pricing") ?? 0,
            ["PriceHourOriginal"] = TokenOr(src, "priceHourOriginal"),
            ["PriceDay"] = TokenOr(src, "priceDay") ?? 0,
            ["PriceWeek"] = TokenOr(src, "priceWeek") ?? 0,
            ["PriceMonth"] = TokenOr(src, "priceMonth", "pricingMonth") ?? 0,
            ["PriceSixHour"] = TokenOr(src, "priceSixHour") ?? 0,
            ["PriceThreeHour"] = TokenOr(src, "priceThreeHour") ?? 0,
            ["MinimumCreate"] = TokenOr(src, "minimumCreate") ?? 0,
            ["MinimumBoot"] = TokenOr(src, "minimumBoot") ?? 0,
            ["ServiceType"] = TokenOr(src, "serviceKind", "serviceType") ?? 1,
            ["RentByHour"] = TokenOr(src, "rentByHour") ?? true,
            ["EnabledWindows"] = TokenOr(src, "enabledWindows") ?? true,
            ["EnabledUbuntu"] = TokenOr(src, "enabledUbuntu") ?? true
        };
    }

    private static bool TryMapPagedBilling(JObject obj, out JObject mapped)
    {
        // mapped is null whenever false is returned; callers read it only after a true result.
        mapped = null!;
        // Both items and total are required, so objects without total fall through to the other
        // checks.
        if (obj["items"] is not JArray items || obj["total"] is null)
        {
            return false;
        }
        // Only the first object is tested; later rows are mapped as billing whatever their shape.
        var first = items.OfType<JObject>().FirstOrDefault();
        if (first is not null && !IsBilling(first))
        {
            return false;
        }
        // A JSON null total passes the check above, because it is a token and not a C# null. Value
        // then yields null, and the raw items count is used instead; that count includes any
        // non-object elements.
        mapped = Paged(items.OfType<JObject>().Select(MapBilling), obj.Value<int?>("total") ?? items.Count);
        return true;
    }

    private static bool TryMapPagedTransaction(JObject obj, out JObject mapped)
    {
        // Same contract as TryMapPagedBilling, using the transaction detector and builder.
        mapped = null!;
        if (obj["items"] is not JArray items || obj["total"] is null)
        {
            return false;
        }
        var first = items.OfType<JObject>().FirstOrDefault();
        if (first is not null && !IsTransaction(first))
        {
            return false;
        }
        mapped = Paged(items.OfType<JObject>().Select(MapTransaction), obj.Value<int?>("total") ?? items.Count);
        return true;
    }

    private static JObject MapBilling(JObject src)
    {
        // Start and end accept startedAt or startTime and endedAt or endTime. TransAt uses the end
        // and, for an open session with no end, the start.
        var start = Date(src, "startedAt") ?? Date(src, "startTime");
        var end = Date(src, "endedAt") ?? Date(src, "endTime");
        // The charged amount falls back to "talbemexPointCharged" and then to 0.
        var charged = src["amountCharged"] ?? src["talbemexPointCharged"] ?? 0;
        return new JObject
        {
            ["Id"] = src["id"],
            ["Code"] = src["code"] ?? src["id"],
            ["MachineId"] = src["machineId"],
            ["MachineInfo"] = src["machineInfo"],
            ["MachineName"] = TokenOr(src, "machineName"),
            ["TalbemexPointCharged"] = charged,
            ["BonusPointCharged"] = TokenOr(src, "bonusPointCharged") ?? 0,
            ["Price"] = TokenOr(src, "priceHour", "price") ?? 0,
            ["FixedRental"] = TokenOr(src, "fixedRental") ?? false,
            ["Period"] = TokenOr(src, "period") ?? 0,
            ["PackageId"] = TokenOr(src, "packageId"),
            ["PackageName"] = TokenOr(src, "packageName"),
            ["PackageDescription"] = TokenOr(src, "packageDescription"),
            ["ServiceType"] = TokenOr(src, "serviceType") ?? 0,
            ["StartTime"] = start,
            ["EndTime"] = end,
            ["TransAt"] = end ?? start
        };
    }

    private static JObject MapNotification(JObject src)
    {
        // The id is coerced to an int as in MapChatMessage, but it defaults to 0 instead of null.
        var rawId = src["id"];
        var id = 0;
        if (rawId is not null && rawId.Type == JTokenType.Integer)
        {
            id = rawId.Value<int>();
        }
        else if (int.TryParse(rawId?.ToString(), out var parsedId))
        {
            id = parsedId;
        }
        return new JObject
        {
            ["Id"] = id,
            ["NotificationId"] = CoerceNotificationId(src["notificationId"] ?? src["category"]),
            ["MachineId"] = src["machineId"] ?? 0,
            ["Title"] = src["title"] ?? string.Empty,
            ["Description"] = src["description"] ?? src["body"],
            ["Content"] = src["content"] ?? src["body"],
            ["Read"] = src["read"] ?? false,
            ["Seen"] = src["seen"] ?? src["read"] ?? false,
            ["CreatedAt"] = Date(src, "createdAt"),
            ["ImageUrl"] = src["imageUrl"],
            ["HyperlinkUrl"] = src["hyperlinkUrl"],
            ["MachineName"] = src["machineName"],
            ["PackageName"] = src["packageName"],
            ["PackageServiceType"] = src["packageServiceType"] ?? 0,
            ["PackageDescription"] = src["packageDescription"],
            ["BillingCode"] = src["billingCode"],
            ["BillingTalbemexPoint"] = src["billingTalbemexPoint"] ?? 0,
            ["BillingBonusPoint"] = src["billingBonusPoint"] ?? 0,
            ["BillingStartTime"] = Date(src, "billingStartTime"),
            ["BillingEndTime"] = Date(src, "billingEndTime"),
            ["Rated"] = src["rated"] ?? false,
            ["TransactionCode"] = src["transactionCode"],
            ["TransactionPaymentMethodId"] = src["transactionPaymentMethodId"] ?? 0,
            ["TransactionAmount"] = src["transactionAmount"] ?? 0,
            ["TransactionTalbemexPoint"] = src["transactionTalbemexPoint"] ?? 0,
            ["TransactionBonusPoint"] = src["transactionBonusPoint"] ?? 0
        };
    }

    /// <summary>
    /// VmMachineId accepts machineId or vmMachineId, and LoadingProgress defaults to 0.
    /// </summary>
    private static JObject MapSnapshot(JObject src) => new JObject
    {
        ["Id"] = src["id"], ["VmMachineId"] = src["machineId"] ?? src["vmMachineId"], ["Name"] = src["name"], ["Description"] = src["description"], ["Status"] = src["status"], ["LoadingProgress"] = src["loadingProgress"] ?? 0
    };

    /// <summary>
    /// Each availability row maps one-to-one. Missing display strings are derived from the counts
    /// and names.
    /// </summary>
    private static JArray MapPackageServerReport(JArray array)
    {
        var result = new JArray();
        foreach (var row in array.OfType<JObject>())
        {
            // Counts read either casing and default to 0; they drive StatusText and
            // AvailableParam.
            var avail = row.Value<int?>("available") ?? row.Value<int?>("Available") ?? 0;
            var availUbuntu = row.Value<int?>("availableUbuntuSupport") ?? row.Value<int?>("AvailableUbuntuSupport") ?? 0;
            var packageName = Str(row, "packageName") ?? Str(row, "PackageName");
            var packageDesc = Str(row, "packageDescription") ?? Str(row, "PackageDescription");
            result.Add(new JObject
            {
                ["Package"] = Str(row, "package") ?? Str(row, "Package") ?? Str(row, "packageId") ?? Str(row, "PackageId") ?? packageName,
                ["PackageName"] = packageName,
                ["PackageNameLite"] = Str(row, "packageNameLite") ?? packageName,
                ["PackageDescription"] = packageDesc,
                ["PackageContentShow"] = Str(row, "packageContentShow") ?? packageName + "|(" + packageDesc + ")",
                ["Total"] = row["total"] ?? row["Total"] ?? 0,
                ["Available"] = avail,
                ["Percenta"] = row["percenta"] ?? row["Percenta"] ?? 0,
                ["StatusText"] = Str(row, "statusText") ?? (avail > 0 ? "Available" : "Full"),
                ["TotalUbuntuSupport"] = row["totalUbuntuSupport"] ?? row["TotalUbuntuSupport"] ?? 0,
                ["AvailableUbuntuSupport"] = availUbuntu,
                ["PercentaUbuntuSupport"] = row["percentaUbuntuSupport"] ?? row["PercentaUbuntuSupport"] ?? 0,
                ["StatusTextUbuntuSupport"] = Str(row, "statusTextUbuntuSupport") ?? (availUbuntu > 0 ? "Available" : "Full"),
                ["IsShow"] = row["isShow"] ?? row["IsShow"] ?? true,
                ["AvailableParam"] = Str(row, "availableParam") ?? $"{avail}|{availUbuntu}",
                ["ClassifyHide"] = row["classifyHide"] ?? row["ClassifyHide"]
            });
        }
        return result;
    }

    /// <summary>
    /// Raw server rows are grouped by packageId, then package, then gpuCode. Rows with none of
    /// these share the "server" group, and each group becomes one summary row.
    /// </summary>
    private static JArray MapServerReport(JArray array)
    {
        var groups = array.OfType<JObject>().GroupBy(o => Str(o, "packageId") ?? Str(o, "package") ?? Str(o, "gpuCode") ?? "server");
        var result = new JArray();
        foreach (var group in groups)
        {
            var rows = group.ToList();
            // The group's first row supplies the display name, which also fills PackageNameLite
            // and PackageDescription; without packageName the group key is used.
            var packageName = Str(rows[0], "packageName") ?? group.Key;
            // A server counts as available when available or readyForBoot is true.
            var available = rows.Count(o => o.Value<bool?>("available") == true || o.Value<bool?>("readyForBoot") == true);
            var ubuntu = rows.Count(o => o.Value<bool?>("ubuntuSupported") == true);
            // Ubuntu availability needs both ubuntuSupported and one of the two availability
            // flags.
            var availableUbuntu = rows.Count(o => o.Value<bool?>("ubuntuSupported") == true && (o.Value<bool?>("available") == true || o.Value<bool?>("readyForBoot") == true));
            result.Add(new JObject
            {
                ["Package"] = group.Key,
                ["PackageName"] = packageName,
                ["PackageNameLite"] = packageName,
                ["PackageDescription"] = packageName,
                ["Total"] = rows.Count,
                ["Available"] = available,
                ["Percenta"] = rows.Count == 0 ? 0m : Math.Round(available * 100m / rows.Count, 0),
                ["StatusText"] = available > 0 ? "Available" : "Full",
                ["TotalUbuntuSupport"] = ubuntu,
                ["AvailableUbuntuSupport"] = availableUbuntu,
                ["PercentaUbuntuSupport"] = ubuntu == 0 ? 0m : Math.Round(availableUbuntu * 100m / ubuntu, 0),
                ["StatusTextUbuntuSupport"] = availableUbuntu > 0 ? "Available" : "Full",
                ["IsShow"] = true,
                ["AvailableParam"] = available.ToString()
            });
        }
        return result;
    }

    /// <summary>
    /// Domain repeats address only, so a row with just fulladdress gets a Fulladdress but a null
    /// Domain.
    /// </summary>
    private static JObject MapRemoteDesktop(JObject src) => new JObject
    {
        ["Fulladdress"] = src["address"] ?? src["fulladdress"],
        ["Port"] = src["port"] ?? 0,
        ["RemoteUser"] = src["userName"] ?? src["remoteUser"],
        ["RemotePassword"] = src["password"] ?? src["remotePassword"],
        ["Gatewayhostname"] = src["gatewayHostname"] ?? src["gatewayhostname"] ?? string.Empty,
        ["GatewayNameCode"] = src["gatewayNameCode"] ?? src["nameCode"] ?? src["gateway"],
        ["Domain"] = src["address"]
    };

    /// <summary>
    /// allowed takes precedence over allowedCreated, and reason over messageInfo.
    /// </summary>
    private static JObject MapSnapshotCondition(JObject src) => new JObject
    {
        ["AllowedCreated"] = src["allowed"] ?? src["allowedCreated"] ?? false,
        ["MessageInfo"] = src["reason"] ?? src["messageInfo"],
        ["MaxSnapshot"] = src["maxSnapshot"] ?? 0,
        ["TypeUser"] = src["typeUser"] ?? 0
    };

    /// <summary>
    /// CurrentPercent falls back to percent, and IsShow is true on every mapped tier.
    /// </summary>
    private static JObject MapRechargeAmount(JObject src) => new JObject
    {
        ["Id"] = src["id"],
        ["AmountFrom"] = src["amountFrom"] ?? 0,
        ["AmountTo"] = src["amountTo"],
        ["Percent"] = src["percent"] ?? 0,
        ["CurrentPercent"] = src["currentPercent"] ?? src["percent"] ?? 0,
        ["Platform"] = src["platformId"],
        ["Note"] = src["note"],
        ["IsShow"] = true
    };

    /// <summary>
    /// Code and Name fall back to each other, so a parameter with only name gets the same text in
    /// both.
    /// </summary>
    private static JObject MapParameter(JObject src) => new JObject
    {
        ["Code"] = src["code"] ?? src["name"],
        ["Name"] = src["name"] ?? src["code"],
        ["Value"] = src["value"]
    };

    private static JObject MapPromotionInfo(JObject src)
    {
        // Banner prefers imageUrl text. A banner token is used only when it is a string, so an
        // object or boolean banner gives null unless imageUrl is set.
        var imageUrl = FirstText(src, "imageUrl");
        var banner = src["banner"];
        var banner2 = imageUrl ?? (banner is not null && banner.Type == JTokenType.String ? banner.Value<string>() : null);
        var obj = new JObject
        {
            ["InternalCode"] = src["id"] ?? src["internalCode"],
            ["Description"] = src["title"] ?? src["description"],
            ["FullDescription"] = src["body"] ?? src["fullDescription"] ?? src["title"],
            ["ImageUrl"] = imageUrl,
            ["Banner"] = banner2,
            ["Name"] = src["title"] ?? src["name"],
            ["Details"] = src["body"] ?? src["title"],
            ["Size"] = FirstText(src, "size"),
            ["Type"] = FirstText(src, "type") ?? "LINK",
            ["Link"] = FirstText(src, "link", "redirectUrl") ?? "#",
            ["StartAt"] = Date(src, "startAt"),
            ["EndAt"] = Date(src, "endAt"),
            ["CondsJson"] = MapCondsJson(src)
        };
        // A numeric id is also stored as an integer Id. A non-numeric id leaves Id out and
        // survives only as InternalCode.
        if (int.TryParse(src["id"]?.ToString(), out var id))
        {
            obj["Id"] = id;
        }
        return obj;
    }

    /// <summary>
    /// The result is always a string. A string value is kept verbatim, any other token is
    /// serialised as compact JSON, and a missing or null value gives "[]". For example,
    /// {"condsJson":[1,2]} yields "[1,2]".
    /// </summary>
    private static string MapCondsJson(JObject src)
    {
        var raw = src["condsJson"] ?? src["CondsJson"];
        if (raw is null || raw.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return "[]";
        }
        if (raw.Type == JTokenType.String)
        {
            return raw.Value<string>() ?? "[]";
        }
        return raw.ToString(Formatting.None);
    }

    private static JObject MapPromotionPopupObject(JObject src)
    {
        var obj = MapPromotionInfo(src);
        // Popups reuse the promotion mapping and are flagged as the default entry.
        obj["IsDefault"] = true;
        if (int.TryParse(src["id"]?.ToString(), out var id))
        {
            obj["Id"] = id;
        }
        return obj;
    }

    /// <summary>
    /// Price prefers amount and BonusAmount reuses amount, so both carry the same value whenever
    /// amount exists.
    /// </summary>
    private static JObject MapVoucher(JObject src) => new JObject
    {
        ["Code"] = src["code"],
        ["Name"] = src["code"],
        ["Price"] = src["amount"] ?? src["price"],
        ["BonusAmount"] = src["amount"] ?? 0,
        // Which dialog a coupon opens (survey, showcase, social) and what it holds.
        ["Id"] = src["id"] ?? 0,
        ["Type"] = src["type"] ?? 0,
        ["Description"] = src["description"],
        ["ReferenceType"] = src["referenceType"],
        ["ReferenceId"] = src["referenceId"],
        ["ReferenceParams"] = src["referenceParams"]
    };

    /// <summary>
    /// Title and Description both come from text when it is present. JsonOptions is null when
    /// options is missing.
    /// </summary>
    private static JObject MapSurvey(JObject src) => new JObject
    {
        ["Id"] = src["id"],
        ["Title"] = src["text"] ?? src["title"],
        ["Description"] = src["text"] ?? src["description"],
        ["RefId"] = src["refId"],
        ["IsActive"] = true,
        // The answers to choose from, as the DTO parses them.
        ["JsonOptions"] = src["options"]?.ToString(Formatting.None)
    };

    // extraServiceId: 1=image 2=storage 3=port 7=license 8=issue
    private static JObject MapExtraService(JObject src)
    {
        // type is the extraServiceId token, else type, else 0. Its text is compared below, so 3
        // and "3" select the same case.
        var type = src["extraServiceId"] ?? src["type"] ?? 0;
        var detail = Str(src, "serviceDetails");
        // An explicit serviceDetails wins; the per-type fallback runs only when it is blank.
        if (string.IsNullOrWhiteSpace(detail))
        {
            // For ports, a non-empty ports array is joined with commas and blank entries are
            // skipped, so [3389, "", 22] gives "3389,22"; otherwise the single port is used.
            // Unknown types leave detail null, which is written as an empty string.
            detail = type.ToString() switch
            {
                "1" => Str(src, "imageThreshold"),
                "2" => Str(src, "storageThreshold"),
                "3" => src["ports"] is JArray ports && ports.Count > 0
                    ? string.Join(",", ports.Select(p => p?.ToString()).Where(s => !string.IsNullOrWhiteSpace(s)))
                    : Str(src, "port"),
                "7" => Str(src, "licenseKind"),
                "8" => Str(src, "issueKind"),
                _ => null
            };
        }
        // MachineId is written as text, whatever its JSON type. LastModifiedAt falls back to
        // createdAt.
        return new JObject
        {
            ["Id"] = src["id"],
            ["Status"] = src["status"] ?? 0,
            ["ServiceDetails"] = detail ?? string.Empty,
            ["MachineId"] = src["machineId"]?.ToString(),
            ["ExtraServiceId"] = type,
            ["Note"] = src["note"],
            ["StaffNote"] = src["staffNote"],
            ["CreatedAt"] = Date(src, "createdAt"),
            ["LastModifiedAt"] = Date(src, "lastModifiedAt") ?? Date(src, "createdAt"),
            ["PackageName"] = src["packageName"],
            ["PackageDescription"] = src["packageDescription"]
        };
    }

    private static JObject MapTransaction(JObject src)
    {
        // The row time prefers lastModifiedAt, then createdAt, then updatedAt.
        var time = Date(src, "lastModifiedAt") ?? Date(src, "createdAt") ?? Date(src, "updatedAt");
        var amount = src["amount"] ?? 0;
        // TransactionId carries code when present, while Id prefers transactionId, so a row with
        // only transactionId gets the same value in both.
        var code = src["code"] ?? src["transactionId"];
        // Amount is written to both Amount and TalbemexPoint, and extraAmount becomes BonusPoint.
        // The balances prefer the after-transaction values.
        return new JObject
        {
            ["Id"] = src["transactionId"] ?? src["id"],
            ["TransactionId"] = code,
            ["Type"] = src["type"] ?? 0,
            ["Status"] = src["status"] ?? 0,
            ["Amount"] = amount,
            ["TalbemexPoint"] = amount,
            ["BonusPoint"] = src["extraAmount"] ?? 0,
            ["Balance"] = src["balanceAfter"] ?? src["balance"],
            ["ExtraBalance"] = src["extraBalanceAfter"] ?? src["extraBalance"],
            ["PaymentMethodId"] = src["paymentMethodId"] ?? 0,
            ["Details"] = src["details"] ?? src["detail"],
            ["BillingName"] = src["billingName"],
            ["BillingAddress"] = src["billingAddress"],
            ["BillingPhone"] = src["billingPhone"],
            ["BillingTaxCode"] = src["billingTaxCode"],
            ["LastModifiedAt"] = time,
            ["PayUrl"] = src["payUrl"],
            ["ExpiresAt"] = src["expiresAt"]
        };
    }

    /// <summary>
    /// Enabled objects are routed by their companions. A secret or QR URI means two-factor setup,
    /// and the demo-image and developer-API detectors exclude those keys.
    /// </summary>
    private static bool IsTwoFactor(JObject o) => Has(o, "enabled") && (Has(o, "secret") || Has(o, "qrUri"));
    private static bool IsPortAvailability(JObject o) => Has(o, "port") && Has(o, "available") && !Has(o, "canBoot") && !Has(o, "machineId");
    /// <summary>
    /// userId is excluded so that a wallet, which has both balance and userId, is not reduced to a
    /// bare balance.
    /// </summary>
    private static bool IsStakingBalance(JObject o) => Has(o, "balance") && (Has(o, "campaignId") || Has(o, "policy") || Has(o, "kind")) && !Has(o, "userId");
    private static bool IsCreditbackSummary(JObject o) => Has(o, "total") && Has(o, "estimate") && !Has(o, "recentCount") && !Has(o, "machineId");
    private static bool IsCreditbackHighlight(JObject o) => Has(o, "total") && Has(o, "estimate") && Has(o, "recentCount");
    private static bool IsCreditbackEstimate(JObject o) => Has(o, "machineId") && Has(o, "estimate") && !Has(o, "canBoot") && !Has(o, "amountCharged");
    /// <summary>
    /// History rows lack transactionId, code and machineId, which separates them from transactions,
    /// vouchers and estimates.
    /// </summary>
    private static bool IsCreditbackHistory(JObject o) => Has(o, "amount") && Has(o, "createdAt") && (Has(o, "note") || Has(o, "id")) && !Has(o, "transactionId") && !Has(o, "code") && !Has(o, "canBoot") && !Has(o, "machineId");
    private static bool IsDashboard(JObject o) => Has(o, "billingAmount") && (Has(o, "machineCount") || Has(o, "runningCount") || Has(o, "balance"));
    private static bool IsPaymentQuote(JObject o) => Has(o, "fee") && Has(o, "total") && (Has(o, "amount") || Has(o, "method"));
    private static bool IsPaymentSession(JObject o) => (Has(o, "checkoutUrl") || Has(o, "qrPayload") || Has(o, "createStatus")) && !Has(o, "canBoot");
    /// <summary>
    /// Payment methods have method and name but no amount or checkoutUrl, which keeps quotes and
    /// sessions out.
    /// </summary>
    private static bool IsPaymentMethod(JObject o) => Has(o, "method") && Has(o, "name") && !Has(o, "amount") && !Has(o, "checkoutUrl") && !Has(o, "canBoot");
    private static bool IsPaymentConditional(JObject o) => (Has(o, "minimum") || Has(o, "Minimum")) && (Has(o, "maximum") || Has(o, "Maximum")) && !Has(o, "checkoutUrl") && !Has(o, "fee") && !Has(o, "canBoot");
    private static bool IsDeveloperApi(JObject o) => Has(o, "enabled") && (Has(o, "token") || Has(o, "restrictions")) && !Has(o, "secret") && !Has(o, "qrUri") && !Has(o, "userName");
    /// <summary>
    /// Matches either nested personal and business objects with customerKind, or any flat invoice*
    /// key.
    /// </summary>
    private static bool IsInvoiceSettings(JObject o) => (Has(o, "customerKind") && o["personal"] is JObject && o["business"] is JObject) || Has(o, "invoiceName") || Has(o, "invoiceTax") || Has(o, "invoiceAddress") || Has(o, "invoicePhone");
    private static bool IsNotificationSettings(JObject o) => Has(o, "bootSuccess") || Has(o, "balanceChange") || (Has(o, "push") && Has(o, "recharge"));
    /// <summary>
    /// bootSuccess is excluded because both settings shapes can contain advertisement, and
    /// notification settings are checked first.
    /// </summary>
    private static bool IsEmailSettings(JObject o) => Has(o, "machineStatus") || (Has(o, "billing") && Has(o, "advertisement") && !Has(o, "bootSuccess"));
    private static bool IsStakingCampaign(JObject o) => Has(o, "name") && (Has(o, "startsAt") || Has(o, "endsAt") || Has(o, "active")) && !Has(o, "canBoot") && !Has(o, "transactionId") && !Has(o, "amountCharged");
    private static bool IsStakingTransaction(JObject o) => (Has(o, "stakingKind") || (Has(o, "campaignId") && Has(o, "amount") && Has(o, "kind"))) && !Has(o, "transactionId") && !Has(o, "canBoot");
    /// <summary>
    /// C# binds &amp;&amp; tighter than ||, so this reads as (policy without campaignId, balance
    /// and name) or activeUntil. Any object with activeUntil matches, whatever its other keys.
    /// </summary>
    private static bool IsStakingPolicyOrTime(JObject o) => Has(o, "policy") && !Has(o, "campaignId") && !Has(o, "balance") && !Has(o, "name") || Has(o, "activeUntil");
    private static bool IsStakingPolicyTier(JObject o) => Has(o, "numberOfMonth") && (Has(o, "interestRate") || Has(o, "fromAmount") || Has(o, "typeOfStaking")) && !Has(o, "kind") && !Has(o, "campaignId");
    /// <summary>
    /// A history page needs the stakingPage marker and an items array.
    /// </summary>
    private static bool IsStakingHistoryPage(JObject o) => Has(o, "stakingPage") && o["items"] is JArray;
    /// <summary>
    /// userName is excluded so that account-like objects carrying balances are not read as a
    /// wallet.
    /// </summary>
    private static bool IsWallet(JObject o) => Has(o, "userId") && Has(o, "balance") && Has(o, "extraBalance") && !Has(o, "userName");
    private static bool IsImageSize(JObject o) => Has(o, "vhdxLength") && !Has(o, "canBoot") && !Has(o, "status") && !Has(o, "packageId");

    /// <summary>
    /// Each size accepts either casing and defaults to 0.
    /// </summary>
    private static JObject MapImageSize(JObject src) => new JObject
    {
        ["VhdxLength"] = src["vhdxLength"] ?? src["VhdxLength"] ?? 0,
        ["VhdxTotalSize"] = src["vhdxTotalSize"] ?? src["VhdxTotalSize"] ?? 0,
        ["VhdxRemainSize"] = src["vhdxRemainSize"] ?? src["VhdxRemainSize"] ?? 0
    };

    /// <summary>
    /// Operating systems have code and name, or osVersion or osId. title and isBlank are excluded,
    /// which keeps promotions and master images out.
    /// </summary>
    private static bool IsOperatingSystem(JObject o) => ((Has(o, "code") && Has(o, "name")) || Has(o, "osVersion") || Has(o, "osId"))
        && !Has(o, "canBoot") && !Has(o, "gpuCount") && !Has(o, "title") && !Has(o, "isBlank");
    /// <summary>
    /// licenseName alone is enough; otherwise softwareName and id are needed.
    /// </summary>
    private static bool IsSoftwareLicense(JObject o) => Has(o, "licenseName") || (Has(o, "softwareName") && Has(o, "id") && !Has(o, "canBoot"));
    /// <summary>
    /// A gateway has an endpoint, or is an online named entry without the available and gpuCode
    /// keys of server rows. port is excluded to keep remote-desktop details out.
    /// </summary>
    private static bool IsRemoteGateway(JObject o) => (Has(o, "endpoint") || (Has(o, "online") && Has(o, "name") && !Has(o, "available") && !Has(o, "gpuCode"))) && !Has(o, "canBoot") && !Has(o, "port");
    /// <summary>
    /// The property cap keeps larger rows out. For example, {"id":1,"name":"x","sort":2} matches,
    /// while a fourth key does not.
    /// </summary>
    private static bool IsNamedItem(JObject o) => Has(o, "id") && Has(o, "name") && !Has(o, "canBoot") && !Has(o, "status") && !Has(o, "title") && !Has(o, "gpuCount") && !Has(o, "amount") && o.Properties().Count() <= 3;

    private static bool IsSoftwareXDrive(JObject o) => o["itemsArr"] is JArray || o["ItemsArr"] is JArray;

    /// <summary>
    /// Only object entries of the listing are kept, each mapped by MapSoftwareXItem.
    /// </summary>
    private static JObject MapSoftwareXDrive(JObject src)
    {
        var items = src["itemsArr"] as JArray ?? src["ItemsArr"] as JArray ?? new JArray();
        return new JObject
        {
            ["ItemsArr"] = new JArray(items.OfType<JObject>().Select(MapSoftwareXItem))
        };
    }

    private static JObject MapSoftwareXItem(JObject src)
    {
        // Count accepts either casing and defaults to 0. Without a haveChildFolder flag, a
        // positive count implies child folders: count 4 gives true and count 0 gives false.
        var count = src.Value<int?>("count") ?? src.Value<int?>("Count") ?? 0;
        var haveChild = src.Value<bool?>("haveChildFolder") ?? src.Value<bool?>("HaveChildFolder") ?? count > 0;
        // LastModified tries lastModified, LastModified and lastModifiedAt in that order.
        return new JObject
        {
            ["Id"] = src["id"] ?? src["Id"] ?? 0,
            ["ParentId"] = src["parentId"] ?? src["ParentId"] ?? 0,
            ["Name"] = src["name"] ?? src["Name"] ?? string.Empty,
            ["Path"] = src["path"] ?? src["Path"] ?? string.Empty,
            ["IsFolder"] = src["isFolder"] ?? src["IsFolder"] ?? false,
            ["Size"] = src["size"] ?? src["Size"] ?? 0,
            ["LastModified"] = Date(src, "lastModified") ?? Date(src, "LastModified") ?? Date(src, "lastModifiedAt"),
            ["Count"] = count,
            ["HaveChildFolder"] = haveChild
        };
    }

    /// <summary>
    /// secret becomes SetupCode and qrUri becomes the barcode URL.
    /// </summary>
    private static JObject MapTwoFactor(JObject src) => new JObject
    {
        ["SetupCode"] = src["secret"],
        ["BarcodeImageUrl"] = src["qrUri"],
        ["Enabled"] = src["enabled"] ?? false
    };

    private static JObject MapDashboard(JObject src)
    {
        // TotalDuration falls back to runningCount as text, or "0". With only runningCount 3, it
        // becomes "3", while RunningCount stays the number 3.
        return new JObject
        {
            ["TotalDuration"] = src["totalDuration"] ?? (src["runningCount"]?.ToString() ?? "0"),
            ["TotalMainBalanceCharge"] = src["billingAmount"] ?? src["totalMainBalanceCharge"] ?? 0,
            ["TotalBonusBalanceCharge"] = src["bonusAmount"] ?? src["totalBonusBalanceCharge"] ?? 0,
            ["MachineCount"] = src["machineCount"] ?? 0,
            ["RunningCount"] = src["runningCount"] ?? 0
        };
    }

    private static JObject MapPaymentQuote(JObject src)
    {
        // PromotionId is always 0. TalbemexPoint prefers talbemexPoint, then amount, then total.
        return new JObject
        {
            ["PromotionId"] = 0,
            ["TalbemexPoint"] = src["talbemexPoint"] ?? src["amount"] ?? src["total"] ?? 0,
            ["BonusPoint"] = src["bonusPoint"] ?? 0
        };
    }

    private static JObject MapPaymentSession(JObject src)
    {
        // The session is split into MainData and InvoiceResult. The QR payload fills both
        // LocalMessage and PaymentCode, with id as the fallback for the code.
        return new JObject
        {
            ["MainData"] = new JObject
            {
                ["PayUrl"] = src["checkoutUrl"],
                ["Message"] = src["status"]?.ToString(),
                ["LocalMessage"] = src["qrPayload"]
            },
            ["InvoiceResult"] = new JObject
            {
                ["InvoiceCode"] = src["id"] ?? src["couponCode"],
                ["InvoiceId"] = src["id"],
                ["PaymentMethodId"] = src["method"]?.ToString(),
                ["PaymentCode"] = src["qrPayload"] ?? src["id"]
            }
        };
    }

    /// <summary>
    /// Bounds accept either casing and default to 0, and Deleted defaults to false.
    /// </summary>
    private static JObject MapPaymentConditional(JObject src) => new JObject
    {
        ["Minimum"] = src["minimum"] ?? src["Minimum"] ?? 0,
        ["Maximum"] = src["maximum"] ?? src["Maximum"] ?? 0,
        ["Deleted"] = src["deleted"] ?? src["Deleted"] ?? false
    };

    /// <summary>
    /// Restrictions defaults to an empty array when absent.
    /// </summary>
    private static JObject MapDeveloperApi(JObject src) => new JObject
    {
        ["ApiToken"] = src["token"],
        ["Enabled"] = src["enabled"] ?? false,
        ["Restrictions"] = src["restrictions"] ?? new JArray(),
        ["ClientId"] = src["clientId"],
        ["SecretKey"] = src["secretKey"]
    };

    private static JObject MapInvoiceSettings(JObject src)
    {
        // Each side uses its nested object when present, otherwise the flat invoice* fields. In
        // flat form, the personal and business values are identical.
        var personal = src["personal"] as JObject ?? FlatInvoiceContact(src);
        var business = src["business"] as JObject ?? FlatInvoiceContact(src);
        // A missing customerKind, or any value other than 1 or 2, becomes 1; for example, 3 gives
        // 1.
        var customerKind = src.Value<int?>("customerKind") ?? 1;
        if (customerKind is not (1 or 2))
        {
            customerKind = 1;
        }
        return new JObject
        {
            ["CustomerType"] = customerKind,
            ["PersonalName"] = personal["name"],
            ["PersonalAddress"] = personal["address"],
            ["PersonalPhone"] = personal["phone"],
            ["PersonalTaxCode"] = personal["taxCode"],
            ["BusinessName"] = business["name"],
            ["BusinessAddress"] = business["address"],
            ["BusinessPhone"] = business["phone"],
            ["BusinessTaxCode"] = business["taxCode"]
        };
    }

    /// <summary>
    /// The lower-case keys match the names MapInvoiceSettings reads from the nested objects.
    /// </summary>
    private static JObject FlatInvoiceContact(JObject src) => new JObject
    {
        ["name"] = src["invoiceName"],
        ["address"] = src["invoiceAddress"],
        ["phone"] = src["invoicePhone"],
        ["taxCode"] = src["invoiceTax"]
    };

    private static JObject MapNotificationSettings(JObject src)
    {
        // Advertisement falls back to push. Email and Push default to true, and the other flags to
        // false.
        return new JObject
        {
            ["BootSuccess"] = src["bootSuccess"] ?? false,
            ["Recharge"] = src["recharge"] ?? false,
            ["BalanceChange"] = src["balanceChange"] ?? false,
            ["Promotion"] = src["promotion"] ?? false,
            ["Advertisement"] = src["advertisement"] ?? src["push"] ?? false,
            ["Email"] = src["email"] ?? true,
            ["Push"] = src["push"] ?? true
        };
    }

    private static JObject MapEmailSettings(JObject src)
    {
        // Every email flag defaults to false.
        return new JObject
        {
            ["Billing"] = src["billing"] ?? false,
            ["MachineStatus"] = src["machineStatus"] ?? false,
            ["Promotion"] = src["promotion"] ?? false,
            ["Advertisement"] = src["advertisement"] ?? false
        };
    }

    private static JObject MapStakingCampaign(JObject src)
    {
        // Integer tokens are read directly and numeric text is parsed. Anything else gives 0,
        // because TryParse writes 0 on failure.
        var id = src["id"];
        var intId = 0;
        if (id is not null && id.Type == JTokenType.Integer)
        {
            intId = id.Value<int>();
        }
        else
        {
            int.TryParse(id?.ToString(), out intId);
        }

        // Campaign start and end are stored as CreatedAt and LastModifiedAt. Deleted is true only
        // when active is explicitly false, so a missing or null active gives false.
        return new JObject
        {
            ["Id"] = intId,
            ["Name"] = src["name"],
            ["MinimumAmount"] = src["minimumAmount"] ?? 0,
            ["CreatedAt"] = Date(src, "startsAt") ?? Date(src, "createdAt"),
            ["LastModifiedAt"] = Date(src, "endsAt") ?? Date(src, "lastModifiedAt"),
            ["Deleted"] = src.Value<bool?>("active") == false
        };
    }

    private static JObject MapStakingTransaction(JObject src)
    {
        // CampaignId goes through IntOr, so a missing or non-numeric id becomes 0. An explicit
        // JSON null interestRate or estimatedEarning becomes 0, which ?? alone would not catch.
        // StartDate, CreatedAt and LastModifiedAt all fall back to createdAt.
        return new JObject
        {
            ["Id"] = src["id"],
            ["CampaignId"] = IntOr(src, "campaignId"),
            ["Amount"] = src["amount"] ?? 0,
            ["InterestRate"] = src["interestRate"] is null || src["interestRate"]!.Type == JTokenType.Null ? 0 : src["interestRate"],
            ["TimeStaking"] = src["timeStaking"] ?? 0,
            ["StartDate"] = Date(src, "startDate") ?? Date(src, "createdAt"),
            ["EndDate"] = Date(src, "endDate"),
            ["EstimatedEarning"] = src["estimatedEarning"] is null || src["estimatedEarning"]!.Type == JTokenType.Null ? 0 : src["estimatedEarning"],
            ["IsEnded"] = src["isEnded"] ?? false,
            ["IsCanceled"] = src["isCanceled"] ?? false,
            ["CreatedAt"] = Date(src, "createdAt"),
            ["LastModifiedAt"] = Date(src, "createdAt")
        };
    }

    private static JObject MapStakingPolicyTier(JObject src)
    {
        // NumberOfMonth defaults to 1 and the amount fields to 0, with explicit JSON nulls treated
        // as missing.
        return new JObject
        {
            ["InterestRate"] = src["interestRate"] is null || src["interestRate"]!.Type == JTokenType.Null ? 0 : src["interestRate"],
            ["TypeOfStaking"] = src["typeOfStaking"] ?? 0,
            ["FromAmount"] = src["fromAmount"] is null || src["fromAmount"]!.Type == JTokenType.Null ? 0 : src["fromAmount"],
            ["LimitToAmount"] = src["limitToAmount"] is null || src["limitToAmount"]!.Type == JTokenType.Null ? 0 : src["limitToAmount"],
            ["NumberOfMonth"] = src["numberOfMonth"] ?? 1
        };
    }

    private static JObject MapStakingHistoryPage(JObject src)
    {
        // Non-object items are skipped.
        var items = new JArray((src["items"] as JArray ?? new JArray()).OfType<JObject>().Select(MapStakingTransaction));
        // total is used only when it is an integer token; a string "12" or a missing total falls
        // back to the mapped row count.
        var total = src["total"]?.Type == JTokenType.Integer ? src.Value<int>("total") : items.Count;
        return new JObject
        {
            ["Data"] = items,
            ["Pagination"] = new JObject { ["OutRowsNumber"] = total }
        };
    }

    /// <summary>
    /// Returns 0 for a missing, null or non-numeric value. Integer tokens are read directly, and
    /// other tokens are parsed from their text.
    /// </summary>
    private static int IntOr(JObject src, string name)
    {
        var token = src[name];
        if (token is null || token.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return 0;
        }
        if (token.Type == JTokenType.Integer)
        {
            return token.Value<int>();
        }
        return int.TryParse(token.ToString(), out var value) ? value : 0;
    }

    /// <summary>
    /// Returns a single tier with zero rate and amounts and a one-month term, whatever the input
    /// holds.
    /// </summary>
    private static JArray MapStakingPolicyList(JObject src)
    {
        _ = src;
        return new JArray
        {
            new JObject
            {
                ["InterestRate"] = 0,
                ["TypeOfStaking"] = 0,
                ["FromAmount"] = 0,
                ["LimitToAmount"] = 0,
                ["NumberOfMonth"] = 1
            }
        };
    }

    /// <summary>
    /// extraBalance is written as ExtraBalanceRental.
    /// </summary>
    private static JObject MapWallet(JObject src) => new JObject
    {
        ["Balance"] = src["balance"] ?? 0,
        ["ExtraBalanceRental"] = src["extraBalance"] ?? 0,
        ["UserId"] = src["userId"]
    };

    /// <summary>
    /// Name, rate, duration and colours are fixed. Only Message comes from the source: the estimate
    /// text or, without it, the total.
    /// </summary>
    private static JObject MapCreditbackHighlight(JObject src) => new JObject
    {
        ["Id"] = 0,
        ["Name"] = "Creditback",
        ["CreditbackRate"] = 0,
        ["Message"] = src["estimate"]?.ToString() ?? src["total"]?.ToString(),
        ["DurationToEnd"] = 0,
        ["HighlightTextColor"] = "#FFFFFF",
        ["HighlightBackgroundColor"] = "#BAA110"
    };

    /// <summary>
    /// The period accepts startedAt or start and endedAt or end, and the creditback prefers
    /// estimate over amount.
    /// </summary>
    private static JObject MapCreditbackEstimate(JObject src) => new JObject
    {
        ["Start"] = Date(src, "startedAt") ?? Date(src, "start"),
        ["End"] = Date(src, "endedAt") ?? Date(src, "end"),
        ["PolicyName"] = src["note"] ?? src["policyName"],
        ["Creditback"] = src["estimate"] ?? src["amount"] ?? 0
    };

    /// <summary>
    /// note fills both Note and MachineName.
    /// </summary>
    private static JObject MapCreditbackHistory(JObject src) => new JObject
    {
        ["Id"] = src["id"],
        ["CashbackAmount"] = src["amount"] ?? 0,
        ["CreatedAt"] = Date(src, "createdAt"),
        ["Note"] = src["note"],
        ["MachineName"] = src["note"]
    };

    /// <summary>
    /// isBlank or softwareDetails alone marks a master image.
    /// </summary>
    private static bool IsMaster(JObject o) => Has(o, "isBlank") || Has(o, "softwareDetails");

    /// <summary>
    /// DescriptionWindows and DescriptionUbuntu both repeat description.
    /// </summary>
    private static JObject MapMaster(JObject src) => new JObject
    {
        ["Id"] = src["id"],
        ["Name"] = src["name"],
        ["Description"] = src["description"],
        ["SoftwareDetails"] = src["softwareDetails"],
        ["DescriptionWindows"] = src["description"],
        ["DescriptionUbuntu"] = src["description"],
        ["IsBlank"] = src["isBlank"] ?? false
    };

    private static JObject MapOperatingSystem(JObject src)
    {
        // Each field falls back to a generic name: osId or id (0 when both are missing), osName or
        // name, osVersion or code, and osBuild or description.
        var obj = new JObject();
        obj["OsId"] = src["osId"] ?? src["id"] ?? 0;
        obj["OsName"] = FirstText(src, "osName", "name");
        obj["OsVersion"] = FirstText(src, "osVersion", "code");
        obj["OsBuild"] = FirstText(src, "osBuild", "description");
        return obj;
    }

    /// <summary>
    /// Name prefers licenseName, then name, then softwareName. Enabled comes from inUse or enabled
    /// and defaults to true.
    /// </summary>
    private static JObject MapSoftwareLicense(JObject src) => new JObject
    {
        ["Id"] = src["id"],
        ["Name"] = src["licenseName"] ?? src["name"] ?? src["softwareName"],
        ["Description"] = src["softwareName"] ?? src["description"],
        ["Enabled"] = src["inUse"] ?? src["enabled"] ?? true
    };

    private static JObject MapRemoteGateway(JObject src)
    {
        // idRaw is the trimmed id, else the name, else empty; nameRaw defaults to idRaw.
        var idRaw = (src["id"] ?? src["name"])?.ToString()?.Trim() ?? string.Empty;
        var nameRaw = src["name"]?.ToString()?.Trim() ?? idRaw;
        // One region is recognised by id or name, ignoring case, and normalised to fixed
        // spellings. Other gateways use their own name for Name, Description and Country, and
        // their id for NameCode.
        var vietnam = string.Equals(idRaw, "VIETNAM", StringComparison.OrdinalIgnoreCase)
                      || string.Equals(nameRaw, "Vietnam", StringComparison.OrdinalIgnoreCase);
        var host = (src["host"] ?? src["serverGateway"] ?? src["domain"])?.ToString()?.Trim();
        // Without host, serverGateway or domain, the recognised region gets a fixed host, and any
        // other gateway uses its name as the host.
        if (string.IsNullOrWhiteSpace(host))
        {
            host = vietnam ? "203.0.113.10" : nameRaw;
        }

        return new JObject
        {
            ["Name"] = vietnam ? "Vietnam" : nameRaw,
            ["Description"] = vietnam ? "Vietnam" : nameRaw,
            ["NameCode"] = vietnam ? "VIETNAM" : idRaw,
            ["Country"] = vietnam ? "Vietnam" : nameRaw,
            ["Domain"] = host,
            ["TimeDelay"] = 0
        };
    }

    private static JObject MapNamedItem(JObject src)
    {
        // The id is coerced as in MapStakingCampaign: integer, parsed text, or 0.
        var id = src["id"];
        var intId = 0;
        if (id is not null && id.Type == JTokenType.Integer)
        {
            intId = id.Value<int>();
        }
        else
        {
            int.TryParse(id?.ToString(), out intId);
        }
        // Code prefers name and Value prefers id, so {"id":7,"name":"A"} gives Code "A" and Value
        // 7.
        return new JObject
        {
            ["Id"] = intId,
            ["Name"] = src["name"],
            ["Code"] = src["name"] ?? src["id"],
            ["Value"] = src["id"] ?? src["name"],
            ["Description"] = src["name"]
        };
    }

    /// <summary>
    /// The sequence is materialised once, so OutRowsNumber always equals the number of rows in
    /// Data.
    /// </summary>
    private static JObject PagedAsPagination(IEnumerable<JObject> items)
    {
        var array = new JArray(items);
        return new JObject
        {
            ["Data"] = array,
            ["Pagination"] = new JObject { ["OutRowsNumber"] = array.Count }
        };
    }

    /// <summary>
    /// Wraps rows in the Data/PagingItem envelope. total overrides the count: 20 rows with total
    /// 135 report 135, while without a total the row count is reported.
    /// </summary>
    private static JObject Paged(IEnumerable<JObject> items, int? total = null)
    {
        var array = new JArray(items);
        return new JObject { ["Data"] = array, ["PagingItem"] = new JObject { ["OutRowsNumber"] = total ?? array.Count } };
    }

    /// <summary>
    /// Returns the first token that is present and not JSON null, with its type kept, or null when
    /// none qualifies.
    /// </summary>
    private static JToken? TokenOr(JObject src, params string[] names)
    {
        foreach (var name in names)
        {
            if (Has(src, name))
            {
                return src[name];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first non-blank value as a string token. Whitespace-only text is skipped in
    /// favour of the next name, and numbers become their text.
    /// </summary>
    private static JToken? FirstText(JObject src, params string[] names)
    {
        foreach (var name in names)
        {
            var value = Str(src, name);
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
        }
        return null;
    }

    /// <summary>
    /// Command results have a command code, a machine id and a succeed flag in either casing, and
    /// no status. The status exclusion separates them from machine rows that also carry
    /// commandCode.
    /// </summary>
    private static bool IsShutdownCommand(JObject o) =>
        (Has(o, "commandCode") || Has(o, "CommandCode"))
        && (Has(o, "machineId") || Has(o, "MachineId"))
        && (Has(o, "succeed") || Has(o, "Succeed"))
        && !Has(o, "status")
        && !Has(o, "canBoot");

    /// <summary>
    /// Fields are coerced to int and bool, defaulting to 0 and false.
    /// </summary>
    private static JObject MapShutdownCommand(JObject src) => new JObject
    {
        ["Id"] = Int(src, "id", "Id"),
        ["MachineId"] = Int(src, "machineId", "MachineId"),
        ["CommandCode"] = Int(src, "commandCode", "CommandCode"),
        ["Succeed"] = Bool(src, "succeed", "Succeed")
    };

    /// <summary>
    /// Tries each name in turn. A value that cannot be parsed, such as "abc", does not stop the
    /// search, so a later spelling can still supply the number; the result is 0 when none works.
    /// </summary>
    private static int Int(JObject src, params string[] names)
    {
        foreach (var name in names)
        {
            var token = src[name];
            if (token is not null && token.Type is not (JTokenType.Null or JTokenType.Undefined))
            {
                if (token.Type == JTokenType.Integer)
                {
                    return token.Value<int>();
                }
                if (int.TryParse(token.ToString(), out var parsed))
                {
                    return parsed;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Booleans come from boolean tokens, from text that bool.TryParse accepts, or from integers,
    /// where any non-zero value is true: "1" gives true and "0" false. Values that cannot be read
    /// move on to the next name, and the result is false when nothing matches.
    /// </summary>
    private static bool Bool(JObject src, params string[] names)
    {
        foreach (var name in names)
        {
            var token = src[name];
            if (token is not null && token.Type is not (JTokenType.Null or JTokenType.Undefined))
            {
                if (token.Type == JTokenType.Boolean)
                {
                    return token.Value<bool>();
                }
                if (bool.TryParse(token.ToString(), out var parsed))
                {
                    return parsed;
                }
                if (int.TryParse(token.ToString(), out var numeric))
                {
                    return numeric != 0;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A property counts as present only if it exists and is not JSON null or undefined; names must
    /// match exactly, including case.
    /// </summary>
    private static bool Has(JObject o, string name) => o[name] is not null && o[name]!.Type is not (JTokenType.Null or JTokenType.Undefined);
    /// <summary>
    /// Same presence rule as Has, but returns the token's text, so numbers and booleans become
    /// strings.
    /// </summary>
    private static string? Str(JObject o, string name) => o[name] is not null && o[name]!.Type is not (JTokenType.Null or JTokenType.Undefined) ? o[name]!.ToString() : null;

    /// <summary>
    /// Missing or null gives 0, integers pass through, and numeric text is parsed. Any other text
    /// is matched against NotificationId member names ignoring case, and unknown names give 0.
    /// </summary>
    private static int CoerceNotificationId(JToken? token)
    {
        if (token is null || token.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return 0;
        }

        if (token.Type == JTokenType.Integer)
        {
            return token.Value<int>();
        }

        // Non-string tokens are converted through their text form before parsing.
        var text = token.Type == JTokenType.String ? token.Value<string>() : token.ToString();
        if (int.TryParse(text, out var numeric))
        {
            return numeric;
        }

        return Enum.TryParse<NotificationId>(text, ignoreCase: true, out var parsed)
            ? (int)parsed
            : 0;
    }
    /// <summary>
    /// Normalises a date to a DateTime token. Date tokens are converted to UTC. Strings are parsed
    /// first as DateTimeOffset, so an explicit offset is honoured and the result is UTC, then as
    /// DateTime, kept as parsed. Both parses use the current culture.
    /// </summary>
    private static JToken? Date(JObject o, string name)
    {
        var token = o[name];
        if (token is null || token.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return null;
        }
        try
        {
            if (token.Type == JTokenType.Date)
            {
                var date = token.Value<DateTime>();
                // Year 1 or earlier is treated as an unset default and gives null.
                return date.Year <= 1 ? null : date.ToUniversalTime();
            }
            var raw = token.Type == JTokenType.String ? token.Value<string>() : token.ToString();
            if (string.IsNullOrWhiteSpace(raw))
            {
                return null;
            }
            // With an offset, the UTC value shifts by it; for example, 10:00 at +02:00 becomes
            // 08:00 UTC.
            if (DateTimeOffset.TryParse(raw, out var dto))
            {
                return dto.Year <= 1 ? null : dto.UtcDateTime;
            }
            // Reached only for text that DateTimeOffset rejects; the result keeps whatever kind
            // DateTime parsing assigns.
            if (DateTime.TryParse(raw, out var dt))
            {
                return dt.Year <= 1 ? null : dt;
            }
        }
        catch (ArgumentOutOfRangeException)
        {
            // An out-of-range conversion also ends as null, rather than failing the whole mapping.
            return null;
        }
        return null;
    }
}
