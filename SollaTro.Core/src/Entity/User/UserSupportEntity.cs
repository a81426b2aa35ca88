/*
 * Extends the inherited user data with fields about the user's sync app, and derives display
 * values from them: folder paths, online state, registration time, app label, user tier and
 * storage percentages.
 */
using SollaTro.Core.Enums.Sync;
using SollaTro.Core.Enums.User;
using System;

namespace SollaTro.Core.Entity.User
{
    public class UserSupportEntity : UserInformationEntity
    {
        public string UserId { set; get; }
        public bool IsInternational { set; get; }
        public string AppVersion { set; get; }
        public NetworkType TypeNetwork { set; get; }
        public int JobSyncRemain { set; get; }
        public SyncStatus SyncStatus { set; get; }
        public DateTime? LastSyncAt { set; get; }
        public DateTime? LongSyncJobAt { set; get; }
        public DateTime? LastHeartBeatApp { set; get; }
        public string Homedir { set; get; }
        /// <summary>
        /// PathZ and PathY join Homedir, a fixed folder name and Username with backslashes. A null
        /// Homedir yields a path that starts with the backslash.
        /// </summary>
        public string PathZ => Homedir + "\\5.HomeDir$\\" + Username;
        public string PathY => Homedir + "\\6.Output$\\" + Username;
        /// <summary>
        /// Online means a heartbeat within the last 90 seconds of UTC now. A missing heartbeat
        /// counts as offline.
        /// </summary>
        public bool IsOnlineApp => LastHeartBeatApp != null ? (DateTime.UtcNow - LastHeartBeatApp.Value).TotalSeconds < 90 : false;
        /// <summary>
        /// RegisterAt is read as milliseconds after the Unix epoch, so 86400000 shows as one day
        /// past it.
        /// </summary>
        public DateTime RegisterAtShow => new DateTime(1970, 1, 1).AddMilliseconds(RegisterAt);
        public string GetAppDetailsText
        {
            get
            {
                string details = string.Empty;
                if (!string.IsNullOrEmpty(AppVersion))
                {
                    // The label is chosen by the major version prefix. A version such as 4.0 gets
                    // no label and yields " (4.0)" with a leading space.
                    if (AppVersion.StartsWith("3."))
                    {
                        details += "sollaTro";
                    }
                    else if (AppVersion.StartsWith("2."))
                    {
                        details += "talbeMex Drive";
                    }
                    else if (AppVersion.StartsWith("1."))
                    {
                        details += "Dorvonex Sync";
                    }
                    if (!string.IsNullOrEmpty(AppVersion))
                    {
                        details += $" ({AppVersion})";
                    }
                }
                return details;
            }
        }
        public string GetTypeUserText
        {
            get
            {
                // Prime takes precedence over paid, and any positive Recharged makes a user paid.
                // Everyone else is new.
                if (IsPrime) return "PRIME";
                if (Recharged > 0)
                {
                    return "PAID";
                }
                return "NEW";
            }
        }
        /// <summary>
        /// Multiplying by 100d forces double division, so 512 of 2048 gives 25. A zero threshold
        /// yields infinity or NaN instead of throwing.
        /// </summary>
        public double GetPercentZ => Math.Round(TotalStorage * 100d / StorageThreshold, 2);
        public double GetPercentY => Math.Round(TotalStorageY * 100d / StorageYThreshold, 2);
    }
}
