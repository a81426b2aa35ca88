/*
 * Support team filter; ALL is 0, then TECHNICAL 1 and SOFTWARE 2.
 */
namespace SollaTro.Core.Enums.SupportPanel;

public enum SupportTeamEnum
{
    ALL = 0,
    TECHNICAL,
    SOFTWARE
}
