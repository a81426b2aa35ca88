/*
 * Pairs a settable transfer mode with a read-only effective server type.
 */
using SollaTro.Core.Sync.Enum;

namespace SollaTro.App.Services.Sync;

public interface ITransferTypeService
{
    EnumTransferTypeMode Mode { get; set; }
    EnumTranferServerType Effective { get; }
}
