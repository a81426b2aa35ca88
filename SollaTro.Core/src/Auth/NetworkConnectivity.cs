using System.Net.NetworkInformation;

namespace SollaTro.Core.Auth
{
    /// <summary>
    /// Whether the machine currently has a network path worth waiting on.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is deliberately coarse. A <c>true</c> result alone is not
    /// proof the API is reachable -- see
    /// <c>SessionStartupPolicy.AdjustForNetwork</c>.
    /// </para>
    /// <para>
    /// A virtual adapter (Hyper-V, VPN) can keep the check returning
    /// <c>true</c> with no route out, so it is a guard for the clearly
    /// offline case only.
    /// </para>
    /// <para>
    /// Fails open on any error: an exception here means the probe
    /// itself broke, so the machine is reported as online.
    /// </para>
    /// </remarks>
    public static class NetworkConnectivity
    {
        public static bool IsAvailable()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch
            {
                // Failing open keeps a broken probe from forcing the app into offline mode.
                return true;
            }
        }
    }
}
