using Flurl.Http.Testing;
using Newtonsoft.Json;
using SollaTro.Core.Business;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using static SollaTro.Core.Common.ExecutionResult;

namespace SollaTro.Tests.Core;

/// <summary>
/// A machine command as the restart dialog sends it: manager, service, Flurl, v2 reply, screen
/// envelope. Flurl's HttpTest answers in place of the server.
/// </summary>
public class MachineCommandTests
{
    [Fact]
    public void Restart_reply_reaches_the_dialog_as_SUCCESS()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"success":true,"data":null,"error":null,"apiVersion":"2"}""");

        var result = new RentalManager().RestartMachine(new RestartMachineRequest { MachineId = 42, AccessToken = "t" });

        http.ShouldHaveCalled("*/api/v1/app/rental/restart").WithVerb(HttpMethod.Post).WithRequestBody("*\"MachineId\":42*");
        Assert.Equal(Status.Success, result.Result);
        var reply = JsonConvert.DeserializeObject<RestartMachineResponse>((string)result.Data);
        Assert.Equal("SUCCESS", reply!.Message);
    }
}
