using System;

namespace SollaTro.Core.Auth
{
    /// <summary>
    /// When the token should be refreshed and when it still serves as-is.
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    ///   <item>There is no refresh token at all: still usable until the
    ///         JWT itself expires, and only then is the session over.</item>
    ///   <item>There is a refresh token: the refresh is due once the
    ///         expiry is within <see cref="LeadTime"/>, or when no expiry
    ///         is known.</item>
    /// </list>
    /// </remarks>
    public static class SessionTokenRefreshDecision
    {
        /// <summary>
        /// How long before expiry the refresh is issued.
        /// </summary>
        public static readonly TimeSpan LeadTime = TimeSpan.FromMinutes(2);

        /// <summary>
        /// The wait between refresh retries.
        /// </summary>
        public static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The stored expiry, or the JWT's own expiry when the stored value is missing.
        /// </summary>
        public static DateTimeOffset? ResolveExpiry(string accessToken, DateTimeOffset? storedExpiry)
            => storedExpiry ?? JwtAccessToken.ReadExpiry(accessToken);

        /// <summary>
        /// Whether the access token is present and not yet expired.
        /// </summary>
        public static bool AccessTokenUsable(
            DateTimeOffset now,
            string accessToken,
            DateTimeOffset? storedExpiry)
        {
            // With no access token there is nothing to use, whatever expiry is stored.
            if (string.IsNullOrWhiteSpace(accessToken))
                return false;

            var expiry = ResolveExpiry(accessToken, storedExpiry);

            // An unknown expiry counts as unusable; expiry equal to now is already expired.
            return expiry is DateTimeOffset value && value > now;
        }

        /// <summary>
        /// What to do next given the current token and the clock.
        /// </summary>
        public static SessionTokenRefreshAction Next(
            DateTimeOffset now,
            string accessToken,
            string refreshToken,
            DateTimeOffset? storedExpiry)
        {
            // Decisions key off the token's own expiry when none was stored.
            var expiry = ResolveExpiry(accessToken, storedExpiry);

            // With no refresh token the JWT expiring is the true end of the
            // session; an unknown expiry ends it as well.
            if (string.IsNullOrWhiteSpace(refreshToken))
                return expiry is DateTimeOffset value && value > now
                    ? SessionTokenRefreshAction.Wait
                    : SessionTokenRefreshAction.SignOut;

            // With a refresh token, expiry 10:05 and lead 2 min: wait until 10:03, then refresh.
            // An unknown expiry refreshes at once.
            return expiry is DateTimeOffset deadline && deadline - LeadTime > now
                ? SessionTokenRefreshAction.Wait
                : SessionTokenRefreshAction.RefreshNow;
        }

        /// <summary>
        /// How long to sleep before the next <see cref="Next"/> decision.
        /// Without a refresh token the wait runs to the expiry itself;
        /// without any known expiry it is zero.
        /// </summary>
        /// <remarks>
        /// With a refresh token the wait runs to expiry minus <see cref="LeadTime"/>,
        /// the same boundary <see cref="Next"/> uses for <see cref="SessionTokenRefreshAction.RefreshNow"/>.
        /// </remarks>
        public static TimeSpan DelayUntilNext(
            DateTimeOffset now,
            string accessToken,
            string refreshToken,
            DateTimeOffset? storedExpiry)
        {
            var expiry = ResolveExpiry(accessToken, storedExpiry);

            // An unknown expiry gives a zero wait, so Next runs again at once and decides to
            // refresh or sign out.
            if (expiry is not DateTimeOffset deadline)
                return TimeSpan.Zero;

            var due = string.IsNullOrWhiteSpace(refreshToken)
                ? deadline
                : deadline - LeadTime;

            var delay = due - now;

            // A due time already past is clamped to zero rather than returned as a negative delay.
            return delay > TimeSpan.Zero ? delay : TimeSpan.Zero;
        }
    }
}
