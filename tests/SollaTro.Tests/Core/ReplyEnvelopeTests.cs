using Newtonsoft.Json;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper.Request;
using static SollaTro.Core.Common.ExecutionResult;

namespace SollaTro.Tests.Core;

/// <summary>
/// The server's v2 reply, as a service receives it, turned into the envelope the screens
/// deserialize (Result, numeric ErrorCode, Message, Data).
/// </summary>
public class ReplyEnvelopeTests
{
    private static T Screen<T>(string v2)
    {
        var v1 = EncryptionHelper.Decrypt(JsonConvert.DeserializeObject<EncryptionEntity>(v2));
        return JsonConvert.DeserializeObject<T>(v1);
    }

    [Fact]
    public void Success_reads_as_SUCCESS()
    {
        var r = Screen<RestartMachineResponse>("""{"success":true,"data":null,"error":null,"apiVersion":"2"}""");
        Assert.Equal(Status.Success, r.Result);
        Assert.Equal("SUCCESS", r.Message);
        Assert.Equal(0, r.ErrorCode);
    }

    [Fact]
    public void Business_error_carries_its_mapped_code_and_text()
    {
        var r = Screen<BootMachineResponse>(
            """{"success":false,"data":null,"error":{"code":"rental.balance_not_enough","message":"no money"},"apiVersion":"2"}""");
        Assert.Equal(Status.Failed, r.Result);
        Assert.Equal(2, r.ErrorCode);
        Assert.Equal("BALANCE_NOT_ENOUGH", r.Message);
    }

    [Fact]
    public void Login_that_needs_two_factor_fails_with_code_7()
    {
        var r = Screen<LoginResponse>("""{"success":true,"data":{"result":6},"error":null,"apiVersion":"2"}""");
        Assert.Equal(Status.Failed, r.Result);
        Assert.Equal(7, r.ErrorCode);
        Assert.Null(r.Data);
    }

    [Fact]
    public void Login_success_hands_over_tokens_and_the_profile_under_the_entity_names()
    {
        var r = Screen<LoginResponse>("""
            {"success":true,"apiVersion":"2","error":null,"data":{"result":1,"accessToken":"a.b.c","refreshToken":"r1",
             "user":{"id":"u7","userName":"ann","balance":12.5,"extraBalance":1,"machineCount":3,"avatar":"p.png","rechargeCount":4}}}
            """);
        Assert.Equal(Status.Success, r.Result);
        Assert.Equal("a.b.c", r.Data.AccessToken);
        Assert.Equal("u7", r.Data.UserId);
        Assert.Equal("ann", r.Data.UserInfo.Username);
        Assert.Equal(12.5, r.Data.UserInfo.Balance);
        Assert.Equal(1, r.Data.UserInfo.ExtraBalanceRental);
        Assert.Equal(3, r.Data.UserInfo.TotalImage);
        Assert.Equal("p.png", r.Data.UserInfo.ProfilePhoto);
        Assert.Equal(4, r.Data.UserInfo.RechargeCount);
    }

    [Theory]
    [InlineData(1, Status.Success, "")]
    [InlineData(4, Status.Failed, "BALANCE_NOT_ENOUGH")]
    public void Boot_result_follows_the_value(int bootResult, Status expected, string message)
    {
        var r = Screen<BootMachineResponse>(
            $$"""{"success":true,"data":{"bootResult":{{bootResult}}},"error":null,"apiVersion":"2"}""");
        Assert.Equal(expected, r.Result);
        Assert.Equal(bootResult, r.ErrorCode);
        Assert.Equal(message, r.Message);
    }
}
