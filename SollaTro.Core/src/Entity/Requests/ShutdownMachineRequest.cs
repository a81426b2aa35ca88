/*
 * Shuts down one machine using the given shutdown type.
 */
using SollaTro.Core.Enums.Machine;


namespace SollaTro.Core.Entity.Requests
{
	public class ShutdownMachineRequest : BaseRequest
	{
		public long MachineId { get; set; }

		public ShutdownType ShutdownType { get; set; }
	}
}
