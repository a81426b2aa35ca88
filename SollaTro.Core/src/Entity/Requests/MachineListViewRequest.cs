/*
 * Filters a machine list by service type and filter option, with optional order column and sort
 * direction strings.
 */
using SollaTro.Core.Enums.Rental;


namespace SollaTro.Core.Entity.Requests
{
    public class MachineListViewRequest : BaseRequest
    {
        public ServiceType ServiceType { get; set; }

        public MachineListFilterBy FilterBy { get; set; }

        public string? OrderBy { get; set; }

        public string? DirectionSort { get; set; }
    }
}
