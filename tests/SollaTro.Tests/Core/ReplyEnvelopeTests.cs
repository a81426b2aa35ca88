/*
 * Feeds raw v2 server replies through EncryptionHelper.Decrypt and Newtonsoft deserialization into
 * the response types the screens read, and checks how v2 result values map onto Status, ErrorCode
 * and Message.
 */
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
        // The v2 text is parsed as an EncryptionEntity and turned back into v1 JSON, which is then
        // deserialized as T.
        var v1 = EncryptionHelper.Decrypt(JsonConvert.DeserializeObject<EncryptionEntity>(v2));
        return JsonConvert.DeserializeObject<T>(v1);
    }

    [Fact]
    public void Login_that_needs_two_factor_fails_with_code_7()
    {
        // A login result of 6 is expected to surface as a failure with error code 7 and no data.
        var r = Screen<LoginResponse>("""{"success":true,"data":{"result":6},"error":null,"apiVersion":"2"}""");
        Assert.Equal(Status.Failed, r.Result);
        Assert.Equal(7, r.ErrorCode);
        Assert.Null(r.Data);
    }

    [Theory]
    [InlineData(1, Status.Success, "")]
    [InlineData(4, Status.Failed, "BALANCE_NOT_ENOUGH")]
    public void Boot_result_follows_the_value(int bootResult, Status expected, string message)
    {
        // In the $$ raw string, doubled braces interpolate and single braces stay literal JSON.
        // Boot result 1 maps to success with an empty message and 4 maps to failure with its
        // message; ErrorCode carries the boot value either way.
        var r = Screen<BootMachineResponse>(
            $$"""{"success":true,"data":{"bootResult":{{bootResult}}},"error":null,"apiVersion":"2"}""");
        Assert.Equal(expected, r.Result);
        Assert.Equal(bootResult, r.ErrorCode);
        Assert.Equal(message, r.Message);
    }
}
