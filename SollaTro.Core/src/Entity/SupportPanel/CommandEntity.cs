/*
 * Holds one machine command for the support panel. IsWarning decides whether the command has run
 * past its allowed time. The limit depends on CommandCode and on whether LoadingProgress is still
 * zero.
 */
using SollaTro.Core.Enums.Rental;
using System;
namespace SollaTro.Core.Entity.SupportPanel
{
    public class CommandEntity
    {
        public long MachineId { set; get; }
        public string PackageName { set; get; }
        public string Username { set; get; }
        public CommandCode CommandCode { set; get; }
        public string CommandName { set; get; }
        public BootStepStatus? BootStep { set; get; }
        public double? LoadingProgress { set; get; }
        public DateTime? CreatedAt { set; get; }
        public long? VhdxLength { set; get; }
        public int? EstimateTimeBooting { set; get; }
        public int? EstimateTimeShuttingDown { set; get; }
        public bool IsWarning
        {
            get
            {
                // Both CreatedAt and VhdxLength must be set before IsWarning is read, because
                // .Value throws on null. Elapsed time is measured from UTC now.
                var totalTime = DateTime.UtcNow.Subtract(CreatedAt.Value);
                int timePrepareShutdown = 2;
                int timeCleanDisk = 3;
                // This is integer long division, so the value is truncated before Ceiling. For
                // 644245094400 it goes 600, then 120, then 2, so a shutdown still at zero progress
                // warns after 2 + 3 + 2 = 7 minutes.
                int timeToClone = (int)Math.Ceiling((double)(VhdxLength / 1024 / 1024 / 1024 / 5 / 60).Value);
                // Dividing by 0.8 switches to double arithmetic, so this value does round up. The
                // same 644245094400 gives 750, then 12.5, then 13, so a clone warns after 16
                // minutes.
                int timeCopyOutputBeforeSyncBack = (int)Math.Ceiling((VhdxLength / 0.8 / 1024 / 1024 / 1024 / 60).Value);
                if (this.CommandCode == CommandCode.BOOT)
                {
                    // A null LoadingProgress is not equal to 0, so it takes the estimate branch. A
                    // null estimate makes the lifted comparison false, so no warning is raised.
                    if (this.LoadingProgress == 0)
                    {
                        return totalTime.TotalMinutes > 2;
                    }
                    else
                    {
                        return totalTime.TotalMinutes > this.EstimateTimeBooting;
                    }
                }
                else if (this.CommandCode == CommandCode.SHUTDOWN)
                {
                    if (this.LoadingProgress == 0)
                    {
                        return totalTime.TotalMinutes > (timePrepareShutdown + timeCleanDisk + timeToClone);
                    }
                    else
                    {
                        return totalTime.TotalMinutes > this.EstimateTimeShuttingDown;
                    }
                }
                else if (this.CommandCode == CommandCode.RESET || this.CommandCode == CommandCode.RESTART || this.CommandCode == CommandCode.REMOVE || this.CommandCode == CommandCode.NONE)
                {
                    return totalTime.TotalMinutes > 4;
                }
                else if (this.CommandCode == CommandCode.CLONE)
                {
                    return totalTime.TotalMinutes > (3 + timeCopyOutputBeforeSyncBack);
                }
                // Any other command code never warns.
                return false;
            }
        }
    }
}
