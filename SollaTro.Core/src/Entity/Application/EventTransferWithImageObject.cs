/*
 * Carries a machine ID, an integer stage and an optional ProgressJobEntity message that may be
 * null.
 */
using SollaTro.Core.Entity.TransferWithImage;

namespace SollaTro.Core.Entity.Application;

public class EventTransferWithImageObject
{
    public int MachineId { get; set; }
    public int Stage { get; set; }
    public ProgressJobEntity? Message { get; set; }
}
