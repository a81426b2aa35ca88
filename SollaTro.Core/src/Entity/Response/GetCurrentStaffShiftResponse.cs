/*
 * Response for the current staff shift, with separate Tech and Cs StaffShiftEntity entries; either
 * reference may be left null.
 */
using SollaTro.Core.Entity.User;

namespace SollaTro.Core.Entity.Response
{
    public class GetCurrentStaffShiftResponse : BaseResponse
    {
        public CurrentStaffShift Data { get; set; }
    }

    public class CurrentStaffShift
    {
        public StaffShiftEntity Tech { get; set; }
        public StaffShiftEntity Cs { get; set; }
    }
}
