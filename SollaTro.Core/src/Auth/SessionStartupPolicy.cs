namespace SollaTro.Core.Auth
{
    /// <summary>
    /// The launch flow's two decisions: what to make of the startup
    /// refresh, and which window to open with that result.
    /// </summary>
    public static class SessionStartupPolicy
    {
        /// <summary>
        /// What the refresh settled.
        /// </summary>
        /// <param name="refreshSucceeded">The refresh itself returned a token.</param>
        /// <param name="tokenStillUsable">Whether the token we already held was still usable when the refresh gave up.</param>
        /// <param name="shouldSignOut">The gateway rejected our credentials, not the network.</param>
        /// <param name="hasRefreshToken">Whether there was anything to refresh with.</param>
        public static SessionKeepResult AfterRefresh(
            bool refreshSucceeded,
            bool tokenStillUsable,
            bool shouldSignOut,
            bool hasRefreshToken)
        {
            // A new token settles it, whatever the other flags say.
            if (refreshSucceeded)
                return SessionKeepResult.Ready;

            // The token still works; only our refresh attempt failed.
            if (tokenStillUsable)
                return shouldSignOut
                    ? SessionKeepResult.Ready
                    : SessionKeepResult.Offline;

            // A token that is dead and cannot be renewed ends the session. With no refresh token,
            // Invalid is returned even if the failure was only the network.
            if (shouldSignOut || !hasRefreshToken)
                return SessionKeepResult.Invalid;

            // Dead token but only a transient failure: stay offline and keep the session rather
            // than sign out.
            return SessionKeepResult.Offline;
        }

        /// <summary>
        /// Folds a reading of the machine's network into an
        /// already-reached decision: Ready becomes Offline when no
        /// network is available; Offline and Invalid pass through unchanged.
        /// </summary>
        public static SessionKeepResult AdjustForNetwork(SessionKeepResult keep, bool networkAvailable)
        {
            // Only Ready is downgraded; a network reading never upgrades Offline or rescues
            // Invalid.
            if (keep != SessionKeepResult.Ready || networkAvailable)
                return keep;

            return SessionKeepResult.Offline;
        }

        /// <summary>
        /// Which window launch should open with, given the user's
        /// Remember-me choice, whether a session was actually restored,
        /// and what <see cref="AfterRefresh"/> decided.
        /// </summary>
        public static SessionStartupAction Decide(bool rememberUser, bool restored, SessionKeepResult keep)
        {
            // Any one of the three sends the user to login; Remember-me off wins even when a
            // session was restored.
            if (!rememberUser || !restored || keep == SessionKeepResult.Invalid)
                return SessionStartupAction.Login;

            return keep == SessionKeepResult.Offline
                ? SessionStartupAction.MainOffline
                : SessionStartupAction.Main;
        }
    }
}
