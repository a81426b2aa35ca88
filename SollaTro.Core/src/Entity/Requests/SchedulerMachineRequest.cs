/*
 * Schedules a command type on a machine, switched on or off, with an optional start time.
 */
using SollaTro.Core.Enums.Rental;


namespace SollaTro.Core.Entity.Requests
{
	public class SchedulerMachineRequest : BaseRequest
	{
		public long MachineId { get; set; }

		public CommandCode Type { get; set; }

		public bool IsEnabled { get; set; }

		public DateTime? StartAt { get; set; }
	}
}
