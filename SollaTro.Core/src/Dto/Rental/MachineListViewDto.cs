/*
 * Represents a rental machine in a list view. Map copies an entity and adds UI hints (cursor,
 * opacity, connect-button visibility and tooltip) plus card fields split out of the package
 * description. The Status setter recomputes those hints and StatusText each time it is assigned.
 * The hints all follow one rule: Ubuntu machines never allow the action, and otherwise only OFF
 * and OFF_FOR_CLONE do.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Enums.Rental;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;

namespace SollaTro.Core.Dto.Rental
{
    public class MachineListViewDto : BaseDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A public field: assigning _status directly skips both the change notification and the UI
        /// recalculation that the property setter performs.
        /// </summary>
        public MachineStatus _status;
        public MachineStatus Status
        {
            get => _status;
            // Raises the Status change and then recalculates. Of the values recalculated, only
            // StatusText raises its own notification; Opacity, Cursor, ShowButtonConnect and Tip
            // are plain auto-properties.
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));

                UpdateUIStatus();
            }
        }
        public string _statusText;
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }
        public OperatingSystem OperatingSystem { get; set; }
        public string OsVersion { get; set; }
        public long VhdxLength { get; set; }
        public string PackageName { get; set; }
        public string PackageDescription { get; set; }
        public string NumberCard { get; set; }
        public string TypeCardFirst { get; set; }
        public string TypeCardLast { get; set; }
        public string Cursor { get; set; }
        public double Opacity { get; set; }
        public bool ShowButtonConnect { get; set; }
        public string Tip { get; set; }

        public static MachineListViewDto Map(MachineListViewEntity result)
        {
            if (result == null)
            {
                return null;
            }

            // Initializer assignments run in the order written. Status is set while
            // OperatingSystem still has its default, so the setter computes hints for that default
            // OS. The explicit Cursor, Opacity, ShowButtonConnect and Tip assignments below then
            // overwrite them using the entity's real OS. TypeCardFirst is always the constant
            // "RTX".
            return new MachineListViewDto
            {
                Id = result.Id,
                Name = result.Name,
                Status = result.Status,
                OperatingSystem = result.OperatingSystem,
                OsVersion = result.OsVersion,
                VhdxLength = result.VhdxLength,
                PackageName = result.PackageName,
                PackageDescription = result.PackageDescription,
                Cursor = StatusToCursor(result.Status, result.OperatingSystem),
                Opacity = StatusToOpacity(result.Status, result.OperatingSystem),
                NumberCard = GetNumberCard(result.PackageDescription),
                TypeCardFirst = "RTX",
                TypeCardLast = GetTypeCardLast(result.PackageDescription),
                ShowButtonConnect = StatusToShowButtonConnect(result.Status, result.OperatingSystem),
                Tip = StatusToTip(result.Status, result.OperatingSystem),
            };
        }

        /// <summary>
        /// StatusText does not depend on the OS. OFF_FOR_CLONE reads "Off" just like OFF, and any
        /// status not listed shows "...".
        /// </summary>
        private void UpdateUIStatus()
        {
            Opacity = StatusToOpacity(Status, OperatingSystem);
            Cursor = StatusToCursor(Status, OperatingSystem);
            ShowButtonConnect = StatusToShowButtonConnect(Status, OperatingSystem);
            Tip = StatusToTip(Status, OperatingSystem);

            switch (Status)
            {
                case MachineStatus.RUNNING:
                    StatusText = $"Running...";
                    break;

                case MachineStatus.STARTING:
                    StatusText = $"Starting...";
                    break;

                case MachineStatus.RESTARTING:
                    StatusText = $"Restarting...";
                    break;

                case MachineStatus.RESET:
                    StatusText = $"Reset";
                    break;

                case MachineStatus.PROCESSING:
                    StatusText = $"Processing...";
                    break;

                case MachineStatus.CREATING:
                    StatusText = $"Creating...";
                    break;

                case MachineStatus.SAVED:
                    StatusText = $"Saved";
                    break;

                case MachineStatus.ERROR:
                    StatusText = $"Error";
                    break;

                case MachineStatus.OFF:
                    StatusText = $"Off";
                    break;

                case MachineStatus.SHUTTING_DOWN:
                    StatusText = $"Shutting down...";
                    break;

                case MachineStatus.OFF_FOR_CLONE:
                    StatusText = $"Off";
                    break;

                default:
                    StatusText = $"...";
                    break;
            }
        }

        /// <summary>
        /// "Hand" only for a non-Ubuntu machine that is OFF or OFF_FOR_CLONE; "No" in every other
        /// case.
        /// </summary>
        private static string StatusToCursor(MachineStatus status, OperatingSystem os)
        {
            if(os == OperatingSystem.UBUNTU)
            {
                return "No";
            }

            if (status == MachineStatus.OFF || status == MachineStatus.OFF_FOR_CLONE)
            {
                return "Hand";
            }

            return "No";
        }

        /// <summary>
        /// Full opacity 1 only when the action is available, under the same rule as the cursor; 0.5
        /// otherwise.
        /// </summary>
        private static double StatusToOpacity(MachineStatus status, OperatingSystem os)
        {
            if (os == OperatingSystem.UBUNTU)
            {
                return 0.5;
            }

            if (status == MachineStatus.OFF || status == MachineStatus.OFF_FOR_CLONE)
            {
                return 1;
            }

            return 0.5;
        }

        /// <summary>
        /// The connect button is shown under the same condition as the Hand cursor and full
        /// opacity.
        /// </summary>
        private static bool StatusToShowButtonConnect(MachineStatus status, OperatingSystem os)
        {
            if (os == OperatingSystem.UBUNTU)
            {
                return false;
            }

            if (status == MachineStatus.OFF || status == MachineStatus.OFF_FOR_CLONE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The Ubuntu check comes first, so those machines get the unsupported message whatever
        /// their status. Statuses that allow the action get an empty tip.
        /// </summary>
        private static string StatusToTip(MachineStatus status, OperatingSystem os)
        {
            if (os == OperatingSystem.UBUNTU)
            {
                return "Ubuntu OS does unsupport this action";
            }

            switch (status)
            {
                case MachineStatus.RUNNING:
                case MachineStatus.STARTING:
                case MachineStatus.RESET:
                case MachineStatus.RESTARTING:
                    return "Turn off machine before action";

                case MachineStatus.PROCESSING:
                case MachineStatus.CREATING:
                case MachineStatus.SHUTTING_DOWN:
                    return "Wait for the process to complete";

                case MachineStatus.SAVED:
                    return "Make first boot before action";

                case MachineStatus.ERROR:
                    return "Unable to take action";

                case MachineStatus.OFF:
                case MachineStatus.OFF_FOR_CLONE:
                    return "";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the first space-separated token: "A B C" gives "A". A null or empty description
        /// gives an empty string.
        /// </summary>
        private static string GetNumberCard(string detailsPackage)
        {
            if (!string.IsNullOrEmpty(detailsPackage))
            {
                string[] detailsPackageArray = detailsPackage.Split(' ');
                if (detailsPackageArray != null && detailsPackageArray.Length > 0)
                {
                    return detailsPackageArray[0];
                }

                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the third token, or an empty string when there are fewer than three. Splitting
        /// on a single space keeps empty tokens, so "A  B C" gives "B".
        /// </summary>
        private static string GetTypeCardLast(string detailsPackage)
        {
            if (!string.IsNullOrEmpty(detailsPackage))
            {
                string[] detailsPackageArray = detailsPackage.Split(' ');
                if (detailsPackageArray != null && detailsPackageArray.Length >= 3)
                {
                    return detailsPackageArray[2];
                }

                return string.Empty;
            }

            return string.Empty;
        }
    }
}
