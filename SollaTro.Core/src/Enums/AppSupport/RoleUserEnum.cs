/*
 * Support user roles are numbered 1 to 3, so 0 matches no role.
 */
namespace SollaTro.Core.Enums.AppSupport;

public enum RoleUserEnum
{
    ADMINISTRATOR = 1,
    TECHNICAL_SUPPORT = 2,
    SOFTWARE_SUPPORT=3
}
