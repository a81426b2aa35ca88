/*
 * Pins the pure session rules: what a startup refresh outcome means, which window the app opens,
 * when a token refresh is due, how a JWT expiry is read, and how a refresh reply is classified.
 * The JWTs are built by hand. Jwt base64url-encodes a JSON payload between a dummy header and
 * signature, and JwtExpiring writes a numeric exp in Unix seconds, so each test sets the expiry
 * relative to the fixed Now.
 */
using System.Text;
using SollaTro.Core.Auth;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services;

namespace SollaTro.Tests.Core;

public class SessionRulesTests
{
    /// <summary>
    /// A fixed clock handed to the rules, so expiry arithmetic gives the same result on every run.
    /// </summary>
    private static readonly DateTimeOffset Now = new(2026, 1, 1, 10, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Base64url as used in JWT segments: padding is trimmed and + and / become - and _.
    /// </summary>
    private static string Jwt(string payload) =>
        "h." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".s";

    private static string JwtExpiring(DateTimeOffset at) => Jwt($$"""{"sub":"u7","exp":{{at.ToUnixTimeSeconds()}}}""");

    /// <summary>
    /// Columns read refreshed, usable, signOut, hasRefresh. For example, a failed refresh with
    /// nothing usable and no refresh token is Invalid, while one that still holds a refresh token
    /// and was not told to sign out is Offline.
    /// </summary>
    [Theory]
    [InlineData(true, false, false, false, SessionKeepResult.Ready)]
    [InlineData(false, true, true, true, SessionKeepResult.Ready)]
    [InlineData(false, true, false, true, SessionKeepResult.Offline)]
    [InlineData(false, false, true, true, SessionKeepResult.Invalid)]
    [InlineData(false, false, false, false, SessionKeepResult.Invalid)]
    [InlineData(false, false, false, true, SessionKeepResult.Offline)]
    public void Startup_refresh_outcome(bool refreshed, bool usable, bool signOut, bool hasRefresh, SessionKeepResult expected)
    {
        Assert.Equal(expected, SessionStartupPolicy.AfterRefresh(refreshed, usable, signOut, hasRefresh));
    }

    /// <summary>
    /// Decide gets the keep result after AdjustForNetwork. In these rows, remember off or nothing
    /// restored always gives Login, Invalid gives Login, and Ready without network ends at
    /// MainOffline, the same as Offline with network.
    /// </summary>
    [Theory]
    [InlineData(false, true, SessionKeepResult.Ready, true, SessionStartupAction.Login)]
    [InlineData(true, false, SessionKeepResult.Ready, true, SessionStartupAction.Login)]
    [InlineData(true, true, SessionKeepResult.Invalid, true, SessionStartupAction.Login)]
    [InlineData(true, true, SessionKeepResult.Ready, true, SessionStartupAction.Main)]
    [InlineData(true, true, SessionKeepResult.Ready, false, SessionStartupAction.MainOffline)]
    [InlineData(true, true, SessionKeepResult.Offline, true, SessionStartupAction.MainOffline)]
    public void Startup_window(bool remember, bool restored, SessionKeepResult keep, bool network, SessionStartupAction expected)
    {
        Assert.Equal(expected, SessionStartupPolicy.Decide(remember, restored, SessionStartupPolicy.AdjustForNetwork(keep, network)));
    }

    /// <summary>
    /// Refresh is due from 2 minutes before exp. With 10 minutes left it waits. With 1 minute left
    /// and a refresh token it refreshes now, but without a token it keeps waiting. Once expired
    /// with no token it signs out.
    /// </summary>
    [Theory]
    [InlineData(10, "r", SessionTokenRefreshAction.Wait)]
    [InlineData(1, "r", SessionTokenRefreshAction.RefreshNow)]
    [InlineData(1, "", SessionTokenRefreshAction.Wait)]
    [InlineData(-1, "", SessionTokenRefreshAction.SignOut)]
    public void Refresh_is_due_two_minutes_before_the_jwt_expires(int minutesLeft, string refreshToken, SessionTokenRefreshAction expected)
    {
        var token = JwtExpiring(Now.AddMinutes(minutesLeft));
        Assert.Equal(expected, SessionTokenRefreshDecision.Next(Now, token, refreshToken, null));
    }

    [Fact]
    public void Refresh_wait_runs_to_the_lead_time_and_an_unknown_expiry_refreshes_at_once()
    {
        // 10 minutes left minus the 2-minute lead gives the 8-minute delay. A token whose expiry
        // cannot be read is refreshed at once.
        Assert.Equal(TimeSpan.FromMinutes(8), SessionTokenRefreshDecision.DelayUntilNext(Now, JwtExpiring(Now.AddMinutes(10)), "r", null));
        Assert.Equal(SessionTokenRefreshAction.RefreshNow, SessionTokenRefreshDecision.Next(Now, "not-a-jwt", "r", null));
    }

    [Fact]
    public void Jwt_expiry_is_read_from_a_numeric_exp_only()
    {
        Assert.Equal(Now, JwtAccessToken.ReadExpiry(JwtExpiring(Now)));
        // An exp given as a string, or a token without dot-separated parts, yields null rather
        // than an expiry.
        Assert.Null(JwtAccessToken.ReadExpiry(Jwt("""{"exp":"soon"}""")));
        Assert.Null(JwtAccessToken.ReadExpiry("only-one-part"));
    }

    [Fact]
    public void Refresh_reply_with_tokens_succeeds_and_a_refused_one_signs_out()
    {
        // A v2 reply carrying both tokens in data, decoded by DecryptResponseBody, is expected to
        // succeed and expose the new access and refresh tokens.
        var ok = SessionTokenRefreshResult.From(new ExecutionResult
        {
            Result = ExecutionResult.Status.Success,
            Data = EncryptionHelper.DecryptResponseBody(
                """{"success":true,"apiVersion":"2","error":null,"data":{"result":1,"accessToken":"new.jwt.x","refreshToken":"r2"}}"""),
        });
        Assert.True(ok.Succeeded);
        Assert.Equal("new.jwt.x", ok.AccessToken);
        Assert.Equal("r2", ok.RefreshToken);

        // An error reply arriving under a Success transport status counts as a refusal that signs
        // out.
        var refused = SessionTokenRefreshResult.From(new ExecutionResult
        {
            Result = ExecutionResult.Status.Success,
            Data = EncryptionHelper.DecryptResponseBody(
                """{"success":false,"apiVersion":"2","data":null,"error":{"code":"auth.invalid_refresh","message":"expired"}}"""),
        });
        Assert.True(refused.ShouldSignOut);

        // An HttpRequestException as Data counts as transient, so the session would be kept.
        var offline = SessionTokenRefreshResult.From(new ExecutionResult { Data = new HttpRequestException("down") });
        Assert.True(offline.IsTransient);
    }

    [Fact]
    public void Refresh_that_meets_a_server_error_keeps_the_session()
    {
        // Flurl's HttpTest intercepts HTTP calls made while it is alive and answers them with the
        // canned 503 reply, so UserService runs its real request path without a network.
        using var http = new Flurl.Http.Testing.HttpTest();
        http.RespondWith("""{"success":false,"data":null,"error":{"code":"server.unavailable","message":"down"},"apiVersion":"2"}""", 503);
        var reply = new UserService().HandleRefreshToken(new RefreshTokenRequest { RefreshToken = "r" });
        Assert.True(SessionTokenRefreshResult.From(reply).IsTransient);
    }
}
