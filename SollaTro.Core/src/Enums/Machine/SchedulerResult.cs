/*
 * Scheduler outcomes; SUCCESS is 1, and the two date failures follow.
 */
namespace SollaTro.Core.Enums.Machine;
public enum SchedulerResult
{
    SUCCESS = 1,
    DATE_FORMAT,
    DATE_VALID,
}
