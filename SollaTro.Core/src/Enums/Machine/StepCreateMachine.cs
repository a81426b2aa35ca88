/*
 * Machine-creation wizard steps in order, from PLAN 1 through CONFIRM 4.
 */
namespace SollaTro.Core.Enums.Machine;

public enum StepCreateMachine
{
    PLAN = 1,
    PACKAGE,
    SETTINGS,
    CONFIRM
}
