/*
 * Response carrying six independent integer command counters, one per state named in each
 * property. Any counter that is never set stays zero.
 */
namespace SollaTro.Core.Entity.Response
{
    public class GetCommandStatisticResponse : BaseResponse
    {
        public CommandStatisticData Data { get; set; }
    }

    public class CommandStatisticData
    {
        public int CountRunning { get; set; }
        public int CountCreating { get; set; }
        public int CountStarting { get; set; }
        public int CountShutting { get; set; }
        public int CountResetting { get; set; }
        public int CountCloning { get; set; }
    }
}
