/*
 * Lists the route prefixes that endpoint segments are appended to, each a rooted path starting
 * with '/'. The /api/v1/app/ group names one feature folder per constant.
 */
#nullable disable
namespace SollaTro.Core.Constants.Requests;

/// <summary>
/// Route prefixes placed before talbeMexPath segments. Most end in '/', so a path with no leading
/// slash joins cleanly, and an empty path targets the prefix itself.
/// </summary>
public class talbeMexPrefix
{
    public const string UserSystem = "/api/auth/";
    public const string Admin = "/api/admin/";

    /// <summary>
    /// Ticket and LiveChat are both /api/, so ticket and live-chat paths share one root.
    /// </summary>
    public const string Ticket = "/api/";
    /// <summary>
    /// TicketProfile sits at /Profile/, outside /api/.
    /// </summary>
    public const string TicketProfile  = "/Profile/";

    public const string LiveChat = "/api/";

    public const string User = "/api/v1/app/auth/";
    public const string Rental = "/api/v1/app/rental/";
    public const string RentalNews = "/api/v1/app/rental-news/";
    public const string Billing = "/api/v1/app/billing/";
    public const string Transaction = "/api/v1/app/transaction/";
    public const string Payment = "/api/v1/app/payment/";
    public const string ExtraService = "/api/v1/app/extra-service/";
    public const string FixedRental  = "/api/v1/app/fixed-rental/";
    public const string Snapshot = "/api/v1/app/machine-snapshot/";
    /// <summary>
    /// Rating alone has no trailing slash. An empty segment gives /api/v1/app/rating, while a
    /// non-empty one would run straight onto rating with no separator.
    /// </summary>
    public const string Rating = "/api/v1/app/rating";
    public const string Sync = "/api/v1/app/sync/";
    public const string Developer = "/api/v1/app/developer/";
    public const string Notifications = "/api/v1/app/notifications/";
    public const string TransferWithImage = "/api/v1/app/transfer-with-image/";
    public const string ChatwootHistory  = "/api/v1/app/chat/";
    public const string Ai = "/api/v1/app/ai/";
    public const string StakingPoint = "/api/v1/app/staking/";
    public const string Creditback = "/api/v1/app/creditback/";
    public const string Promotion = "/api/v1/app/promotion/";
}
