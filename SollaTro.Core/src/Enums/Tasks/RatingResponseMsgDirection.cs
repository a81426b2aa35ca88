/*
 * Rating message directions: StaffToUser 1, UserToStaff 2 and StaffInternal 3.
 */
namespace SollaTro.Core.Enums.Tasks;

public enum RatingResponseMsgDirection
{
    StaffToUser = 1,
    UserToStaff,
    StaffInternal
}
