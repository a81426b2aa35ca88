/*
 * Records one command for a machine by integer ids, with its numeric code and whether it
 * succeeded.
 */
namespace SollaTro.Core.Entity.Sync
{
    public class CommandShutdownEntity
    {
        public int Id { set; get; }
        public int MachineId { set; get; }
        public int CommandCode { set; get; }
        public bool Succeed { set; get; }
    }
}
