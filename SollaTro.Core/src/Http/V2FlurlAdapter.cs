/*
 * Installs a process-wide Flurl BeforeCall hook that attaches the stored bearer token and turns
 * calls to read-only API paths into plain GET requests. A path qualifies through IsGetOnly unless
 * a body probe recognises it as a write; the hook then copies selected JSON body fields into the
 * query string through path-specific helpers, forces the verb to GET and removes the body. The
 * copiers write parameters through CopyQuery or SetQueryParam directly, and each returns quietly
 * when the body is blank or is not a JSON object. EnsureConfigured must run before requests for
 * any of this to apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using fu = Flurl.Http;
using Flurl;
using Flurl.Http;
using Flurl.Util;
using Flurl.Http.Configuration;
using SollaTro.Core.Enums.Rental.Transaction;
using SollaTro.Core.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollaTro.Core.Http;

/// <summary>
/// Các ASP.NET Core <c>[HttpGet]</c> chỉ bind query từ URL.
/// TalbeMex.Core (DORVONEX-like) gửi DORVONEX_Params/PostValue()RestPostAsync (một số đường kèm JSON body) → API nhận params null.
/// Với các đường dẫn chỉ-GET: chép tham số từ body ra query string, ép method GET và bỏ body.
/// </summary>
public static class V2FlurlAdapter
{
	/// <summary>
	/// Guards EnsureConfigured so the global hook is installed once; it is set before Configure
	/// runs.
	/// </summary>
	private static bool _configured;

	/// <summary>
	/// Path endings, compared case-insensitively with or without a trailing slash, whose endpoints
	/// read their parameters from the query string.
	/// </summary>
	private static readonly HashSet<string> GetOnlySuffixes = new(StringComparer.OrdinalIgnoreCase)
	{
		"/auth/me",
		"/auth/nats",
		"/auth/wallet",
		"/auth/profile-settings",
		"/auth/two-factor",
		"/auth/two-factor/precheck",
		"/rental/machines",
		"/rental/machines/lazy",
		"/rental/packages",
		"/rental/packages/change",
		"/rental/servers",
		"/rental/categories",
		"/rental/server-report",
		"/rental/demo-image",
		"/rental/remote-gateways",
		"/rental/software-licenses",
		"/billing/history",
		"/billing/summary",
		"/notifications",
		"/sync",
		"/transaction",
		"/transaction/wallet",
		"/transaction/coupons",
		"/payment/methods",
		"/payment/conditional",
		"/payment/calculate",
		"/extra-service",
		"/fixed-rental",
		"/fixed-rental/packages",
		"/creditback",
		"/creditback/highlight",
		"/creditback/history",
		"/staking-point/balance",
		"/staking-point/campaigns",
		"/staking-point/policy",
		"/staking-point/time",
		"/staking-point/transactions",
		"/staking/balance",
		"/staking/campaigns",
		"/staking/policy",
		"/staking/time",
		"/staking/transactions",
		"/developer",
		"/rental-news",
		"/rental-news/get-news-active",
		"/rental-news/get-important-news",
		"/chat-history",
		"/chat-history/conversations",
		"/chat",
		"/chat/conversations",
		"/auth/params",
		"/promotion/active-login-banners",
		"/promotion/active-promotion-popup",
		"/promotion/active-promotions",
		"/promotion/available-vouchers",
		"/promotion/my-vouchers",
		"/promotion/survey-questions",
		"/payment/promotion-basic-view",
		"/meta",
		"/sync/get-softwares-x-drive",
		"/sync/search-softwares-x-drive",
	};

	public static void EnsureConfigured()
	{
		if (_configured) return;
		_configured = true;
		fu.FlurlHttp.Configure(settings =>
		{
			// Runs before every Flurl request in the process.
			settings.BeforeCall = call =>
			{
				// The bearer token is added only when one is set and the request has no
				// Authorization header of its own.
				if (!string.IsNullOrWhiteSpace(BaseService.AuthAccessToken) &&
				    !call.Request.Headers.Contains("Authorization"))
					call.Request.WithOAuthBearerToken(BaseService.AuthAccessToken);

				var path = call.Request.Url?.Path ?? string.Empty;
				// Profile-settings, fixed-rental and extra-service paths are shared with writes;
				// the probes recognise a write by its body keys and leave such calls with their
				// original verb and body.
				if (IsGetOnly(path) && !IsProfileSettingsSave(path, call) &&
				    !IsFixedRentalWrite(path, call) && !IsExtraServiceWrite(path, call))
				{
					// Query copies read the body text and so run before the body is dropped below.
					if (IsBillingHistory(path) || IsNotificationsList(path) ||
					    IsStakingTransactions(path) || IsTransactionList(path) || IsCreditbackHistory(path))
					{
						CopyPagingQuery(call);
					}

					if (IsTransactionList(path)) CopyTransactionHistoryQuery(call);
					if (IsStakingTime(path) || IsStakingPolicy(path)) CopyStakingTimeQuery(call);
					if (IsChatMessages(path)) CopyChatMessageQuery(call);
					// Conversation lists take paging plus a date-only filter.
					if (IsChatConversations(path))
					{
						CopyPagingQuery(call);
						CopyChatFilterDate(call);
					}
					if (IsSoftwareXList(path)) CopySoftwareXListQuery(call);
					if (IsSoftwareXSearch(path)) CopySoftwareXSearchQuery(call);
					if (IsPaymentQuote(path)) CopyPaymentQuery(call);
					if (IsExtraServiceList(path)) CopyExtraServiceHistoryQuery(call);
					call.Request.Verb = HttpMethod.Get;
					// When the request message is already built, its method, content and URI are
					// updated as well, the URI being replaced so it carries the copied query
					// parameters.
					if (call.HttpRequestMessage is { } msg)
					{
						msg.Method = HttpMethod.Get;
						if (call.Request.Url is { } url)
							msg.RequestUri = url.ToUri();
						msg.Content = null;
					}
				}
			};
		});
	}

	private static bool IsExtraServiceList(string path) =>
		path.EndsWith("/extra-service", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/extra-service/", StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Copies the extra-service list filters; reached only when IsExtraServiceWrite found no type
	/// key.
	/// </summary>
	private static void CopyExtraServiceHistoryQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "status", "Status");
			CopyQuery(call, obj, "orderBy", "OrderBy");
			CopyQuery(call, obj, "directionSort", "DirectionSort");
		}
		catch (JsonException) { }
	}

	private static bool IsExtraServiceWrite(string path, fu.FlurlCall call)
	{
		if (!path.EndsWith("/extra-service", StringComparison.OrdinalIgnoreCase) &&
		    !path.EndsWith("/extra-service/", StringComparison.OrdinalIgnoreCase))
			return false;
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return false;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			// A type or Type key marks an extra-service write; otherwise the body holds list
			// filters.
			return obj["type"] != null || obj["Type"] != null;
		}
		catch (JsonException) { return false; }
	}

	private static bool IsFixedRentalWrite(string path, fu.FlurlCall call)
	{
		if (!path.EndsWith("/fixed-rental", StringComparison.OrdinalIgnoreCase) &&
		    !path.EndsWith("/fixed-rental/", StringComparison.OrdinalIgnoreCase))
			return false;
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return false;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			// Any of these machine, package or period keys marks a fixed-rental write.
			return obj["machineId"] != null || obj["packageId"] != null || obj["period"] != null ||
			       obj["listMachineId"] != null || obj["machineIds"] != null;
		}
		catch (JsonException) { return false; }
	}

	private static bool IsProfileSettingsSave(string path, fu.FlurlCall call)
	{
		if (!path.EndsWith("/auth/profile-settings", StringComparison.OrdinalIgnoreCase) &&
		    !path.EndsWith("/auth/profile-settings/", StringComparison.OrdinalIgnoreCase))
			return false;
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return false;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			// Key lookup is case-sensitive, so only these exact camel-case names mark a profile
			// save.
			return obj.ContainsKey("fullName") || obj.ContainsKey("profilePhoto") ||
			       obj.ContainsKey("photoUrl") || obj.ContainsKey("birthday") ||
			       obj.ContainsKey("gender") || obj.ContainsKey("phone");
		}
		catch (JsonException) { return false; }
	}

	private static bool IsGetOnly(string path)
	{
		// Any path containing /webrtc keeps its verb and body, even if a suffix below would match.
		if (path.Contains("/webrtc", StringComparison.OrdinalIgnoreCase)) return false;

		// Suffixes are checked first, so a listed ending wins over the snapshot exclusions and
		// prefixes below; for example /api/machine-snapshot/list is GET-only, while
		// /api/machine-snapshot/ and /api/machine-snapshot/update/5 are not.
		foreach (var suffix in GetOnlySuffixes)
		{
			if (path.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) ||
			    path.EndsWith(suffix + "/", StringComparison.OrdinalIgnoreCase))
				return true;
		}

		// Snapshot create (the bare base path), update, restore and remove are writes and are excluded before the general
		// /machine-snapshot/ prefix below would catch them.
		if (path.EndsWith("/machine-snapshot/", StringComparison.OrdinalIgnoreCase) ||
		    path.Contains("/machine-snapshot/update", StringComparison.OrdinalIgnoreCase) ||
		    path.Contains("/machine-snapshot/restore", StringComparison.OrdinalIgnoreCase) ||
		    path.Contains("/machine-snapshot/remove", StringComparison.OrdinalIgnoreCase))
			return false;

		// Một số API rental đọc DORVONEX params từ URL
		return path.Contains("/rental/remote-desktop", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/machine-snapshot/", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/auth/params/", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/extra-service/port-available", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/billing/invoice/", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/transaction/invoice/", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/promotion/active-", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/master/banners/", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/promotion/available-vouchers", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/promotion/my-vouchers", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/promotion/survey-questions", StringComparison.OrdinalIgnoreCase)
		       || path.Contains("/payment/promotion-basic-view", StringComparison.OrdinalIgnoreCase);
	}

	private static bool IsNotificationsList(string path) =>
		path.EndsWith("/notifications", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/notifications/", StringComparison.OrdinalIgnoreCase);

	private static bool IsCreditbackHistory(string path) =>
		path.EndsWith("/creditback/history", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/creditback/history/", StringComparison.OrdinalIgnoreCase);

	private static bool IsBillingHistory(string path) =>
		path.EndsWith("/billing/history", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/billing/history/", StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Matches only the bare transaction list; /transaction/wallet and /transaction/coupons do not
	/// end this way.
	/// </summary>
	private static bool IsTransactionList(string path) =>
		path.EndsWith("/transaction", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/transaction/", StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Copies the transaction type filter, added on top of the paging fields.
	/// </summary>
	private static void CopyTransactionHistoryQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "type", "Type");
		}
		catch (JsonException) { }
	}

	private static bool IsChatConversations(string path) =>
		path.EndsWith("/chat/conversations", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/chat/conversations/", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/chat-history/conversations", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/chat-history/conversations/", StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Message history for the chat and chat-history roots, never their conversation lists.
	/// </summary>
	private static bool IsChatMessages(string path) =>
		(path.EndsWith("/chat", StringComparison.OrdinalIgnoreCase) ||
		 path.EndsWith("/chat/", StringComparison.OrdinalIgnoreCase) ||
		 path.EndsWith("/chat-history", StringComparison.OrdinalIgnoreCase) ||
		 path.EndsWith("/chat-history/", StringComparison.OrdinalIgnoreCase)) &&
		!IsChatConversations(path);

	/// <summary>
	/// Copies the conversation id and its own paging fields; directionSort is not sent for
	/// messages.
	/// </summary>
	private static void CopyChatMessageQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "conversationId", "ConversationId");
			CopyQuery(call, obj, "pageIndex", "PageIndex");
			CopyQuery(call, obj, "pageSize", "PageSize");
		}
		catch (JsonException) { }
	}

	private static bool IsSoftwareXList(string path) =>
		path.EndsWith("/sync/get-softwares-x-drive", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/sync/get-softwares-x-drive/", StringComparison.OrdinalIgnoreCase);

	private static bool IsSoftwareXSearch(string path) =>
		path.EndsWith("/sync/search-softwares-x-drive", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/sync/search-softwares-x-drive/", StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// The listing takes only the path field.
	/// </summary>
	private static void CopySoftwareXListQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "path", "Path");
		}
		catch (JsonException) { }
	}

	/// <summary>
	/// Both folderPath and folderpath are tried because body key lookup is case-sensitive; each
	/// spelling found is sent under that same spelling.
	/// </summary>
	private static void CopySoftwareXSearchQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "keyword", "Keyword");
			CopyQuery(call, obj, "folderPath", "FolderPath");
			CopyQuery(call, obj, "folderpath", "Folderpath");
		}
		catch (JsonException) { }
	}

	private static bool IsStakingTransactions(string path) =>
		path.EndsWith("/staking-point/transactions", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking-point/transactions/", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking/transactions", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking/transactions/", StringComparison.OrdinalIgnoreCase);

	private static bool IsStakingTime(string path) =>
		path.EndsWith("/staking-point/time", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking-point/time/", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking/time", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking/time/", StringComparison.OrdinalIgnoreCase);

	private static bool IsStakingPolicy(string path) =>
		path.EndsWith("/staking-point/policy", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking-point/policy/", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking/policy", StringComparison.OrdinalIgnoreCase) ||
		path.EndsWith("/staking/policy/", StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Shared by the time and policy endpoints of both the staking and staking-point families.
	/// </summary>
	private static void CopyStakingTimeQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "stakingType", "StakingType");
			CopyQuery(call, obj, "amount", "Amount");
			CopyQuery(call, obj, "numberOfMonth", "NumberOfMonth");
		}
		catch (JsonException) { }
	}

	/// <summary>
	/// Used by the billing history, notification, staking transaction, transaction and conversation
	/// lists.
	/// </summary>
	private static void CopyPagingQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			CopyQuery(call, obj, "pageIndex", "PageIndex");
			CopyQuery(call, obj, "pageSize", "PageSize");
			CopyQuery(call, obj, "directionSort", "DirectionSort");
		}
		catch (JsonException) { }
	}

	private static void CopyChatFilterDate(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			var token = obj["filterDate"] ?? obj["FilterDate"];
			// A missing, null or unparseable filterDate adds nothing; a date is sent without its
			// time as yyyy-MM-dd.
			if (token == null || token.Type is JTokenType.Null or JTokenType.Undefined) return;

			DateTime filterDate;
			// Newtonsoft may already have turned an ISO date string into a Date token while
			// parsing, so both token types are handled.
			if (token.Type == JTokenType.Date)
				filterDate = token.Value<DateTime>();
			else if (!DateTime.TryParse(token.ToString(), out filterDate))
				return;

			call.Request.Url?.SetQueryParam("filterDate",
				filterDate.ToString("yyyy-MM-dd"), false,
				Flurl.NullValueHandling.Remove);
		}
		catch (JsonException) { }
	}

	/// <summary>
	/// Matched by containment, so sub-paths under these payment routes also get the quote
	/// parameters.
	/// </summary>
	private static bool IsPaymentQuote(string path) =>
		path.Contains("/payment/calculate", StringComparison.OrdinalIgnoreCase) ||
		path.Contains("/payment/promotion-basic-view", StringComparison.OrdinalIgnoreCase) ||
		path.Contains("/payment/conditional", StringComparison.OrdinalIgnoreCase);

	private static void CopyPaymentQuery(fu.FlurlCall call)
	{
		if (string.IsNullOrWhiteSpace(call.RequestBody)) return;
		try
		{
			var obj = JObject.Parse(call.RequestBody);
			var amount = obj["amount"] ?? obj["Amount"];
			// Only numeric amounts are sent, written with invariant culture so 12.5 stays "12.5";
			// a quoted amount like "100" is ignored.
			if (amount?.Type is JTokenType.Integer or JTokenType.Float)
			{
				call.Request.Url?.SetQueryParam("amount",
					amount.Value<decimal>().ToString(System.Globalization.CultureInfo.InvariantCulture), false,
					Flurl.NullValueHandling.Remove);
			}

			// Only a positive method id is sent; zero or an unrecognised name leaves method off
			// the query.
			var method = PaymentMethodId(obj["paymentMethod"] ?? obj["PaymentMethod"]);
			if (method.HasValue && method.Value > 0)
				call.Request.Url?.SetQueryParam("method", method.Value, Flurl.NullValueHandling.Remove);

			CopyQuery(call, obj, "couponCode", "CouponCode");
		}
		catch (JsonException) { }
	}

	/// <summary>
	/// Turns a paymentMethod token into an id: an integer as is, digit text such as "3" parsed, or
	/// an enum name matched case-insensitively to its PaymentMethod value; other token types give
	/// null.
	/// </summary>
	private static int? PaymentMethodId(JToken? token)
	{
		if (token == null) return null;
		switch (token.Type)
		{
			case JTokenType.Integer:
				return token.Value<int>();
			case JTokenType.String:
				if (int.TryParse(token.Value<string>(), System.Globalization.NumberStyles.Integer,
					    System.Globalization.CultureInfo.InvariantCulture, out var id))
					return id;
				if (Enum.TryParse<PaymentMethod>(token.Value<string>(), true, out var method))
					return (int)method;
				break;
		}
		return null;
	}

	/// <summary>
	/// Adds one body field to the query under the name passed as camel, preferring the camel key
	/// over the pascal one; null, undefined and blank values are skipped, and an existing parameter
	/// of that name is overwritten.
	/// </summary>
	private static void CopyQuery(fu.FlurlCall call, JObject obj, string camel, string pascal)
	{
		var token = obj[camel] ?? obj[pascal];
		if (token == null || token.Type is JTokenType.Null or JTokenType.Undefined)
			return;
		// Floats are formatted with invariant culture so a value like 0.5 keeps its decimal point;
		// integers and other types use the token's own text.
		var text = token.Type == JTokenType.String ? token.Value<string>()
			: token.Type == JTokenType.Float ? ((JValue)token).ToString(System.Globalization.CultureInfo.InvariantCulture)
			: token.ToString();
		if (string.IsNullOrWhiteSpace(text))
			return;
		call.Request.Url?.SetQueryParam(camel, text, false, Flurl.NullValueHandling.Remove);
	}
}
