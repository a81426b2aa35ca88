/*
 * Maps a shutdown entity to a DTO. It copies the billing fields one for one and adds a
 * human-readable duration computed from the billing start and end times.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Machine;

namespace SollaTro.Core.Dto.Machine
{
    public class ShutdownDto
    {
        public long MachineId { get; set; }
        public string BillingCode { get; set; }
        public string BillingId { get; set; }
        public decimal BillingTalbemexPoint { get; set; }
        public decimal BillingBonusPoint { get; set; }
        public string BillingDuration { get; set; }
        public DateTime BillingStartTime { get; set; }
        public DateTime BillingEndTime { get; set; }

        public static ShutdownDto Map(ShutdownEntity  result)
        {
            if (result == null)
            {
                return null;
            }

            return new ShutdownDto
            {
                MachineId = result.MachineId,
                BillingCode = result.BillingCode,
                BillingId = result.BillingId,
                BillingTalbemexPoint = result.BillingTalbemexPoint,
                BillingBonusPoint = result.BillingBonusPoint,
                BillingStartTime = result.BillingStartTime,
                BillingEndTime = result.BillingEndTime,
                BillingDuration = calculateBillingDuration(result)
            };
        }

        /// <summary>
        /// Adding and subtracting a default DateTime keeps the same ticks, so ts is simply end
        /// minus start. Seconds are dropped from the text, and whole days come from flooring
        /// TotalDays.
        /// </summary>
        private static string calculateBillingDuration(ShutdownEntity shutdownEntity)
        {
            string R = null;

            DateTime max = new DateTime() + (shutdownEntity.BillingEndTime - new DateTime());
            DateTime min = new DateTime() + (shutdownEntity.BillingStartTime - new DateTime());
            TimeSpan ts = max - min;
            // Examples: 45 minutes gives "45 minute"; 2 h 5 min gives "2 hours 5 minute"; 1 day 3
            // h 5 min gives "1 day 3 hours 5 minute". The unit words never change to plural or
            // singular.
            if (ts.TotalDays < 1 && ts.Hours == 0)
            {
                R = String.Format("{0} minute", ts.Minutes);
            }
            else if (ts.TotalDays < 1)
            {
                R = String.Format("{0} hours {1} minute", ts.Hours, ts.Minutes);
            }
            else
            {
                R = String.Format("{0} day {1} hours {2} minute", (int)Math.Floor(ts.TotalDays), ts.Hours, ts.Minutes);
            }

            return R;
        }
    }
}
