/*
 * Works out which physical server the local host is by scoring each non-deleted server against the
 * host's MAC addresses. Resolve cleans the MAC list, then keeps the server with the strictly
 * highest score from Score. A match on the primary MAC counts 2, and a match on the second or BMC
 * MAC counts 1.
 */
namespace TalbeMex.Core;

/// <summary>
/// 物理服绑定 MAC 解析。与 CloudMachine.class.php respHostInfo 的优先级对齐（局域网 DNS 须匹配 MAC_ADDRESS）。
/// 部分主机可能 MAC_ADDRESS 为空、仅用 BMC_MAC_ADDRESS，或部分机型仅 MAC_ADDRESS_2——须统一候选再解析。
/// 至少一枚 MAC 精确匹配任一网口即可，不强制局域网 hostname 必与 MAC 同时成立。
/// </summary>
public static class PhysicalServerMacBinder
{
    public static PhysicalServer? Resolve(IEnumerable<PhysicalServer> servers, IEnumerable<string> localMacs)
    {
        ArgumentNullException.ThrowIfNull(servers);
        ArgumentNullException.ThrowIfNull(localMacs);
        // Blank entries are removed and MAC text that differs only in case is counted once, so the
        // same MAC listed twice can't inflate a score.
        var macs = localMacs.Where(mac => !string.IsNullOrWhiteSpace(mac)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        if (macs.Length == 0)
        {
            return null;
        }

        PhysicalServer? best = null;
        var bestScore = 0;
        foreach (var server in servers)
        {
            if (server.Deleted)
            {
                continue;
            }

            var score = Score(server, macs);
            // The comparison is strict, so on a tie the earlier server wins, and a score of 0
            // never selects anything, so no match returns null. For example, a primary match on A
            // scores 2 and two secondary matches on a later B score 1+1=2, so A is kept.
            if (score <= bestScore)
            {
                continue;
            }

            bestScore = score;
            best = server;
        }

        return best;
    }

    public static int Score(PhysicalServer server, IEnumerable<string> localMacs)
    {
        ArgumentNullException.ThrowIfNull(server);
        ArgumentNullException.ThrowIfNull(localMacs);
        var score = 0;
        foreach (var mac in localMacs)
        {
            if (string.IsNullOrWhiteSpace(mac))
            {
                continue;
            }

            // A primary match adds 2 and skips the other checks, so one MAC never adds more than
            // 2.
            if (MacAddressText.Equals(mac, server.MacAddress))
            {
                score += 2;
                continue;
            }

            // A MAC matching both the second and the BMC address still adds only 1.
            if (MacAddressText.Equals(mac, server.MacAddress2) || MacAddressText.Equals(mac, server.BmcMacAddress))
            {
                score += 1;
            }
        }

        return score;
    }
}
