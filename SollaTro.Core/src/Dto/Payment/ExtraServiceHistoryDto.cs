/*
 * Presents one extra-service request record for display. Every shown property is derived from the
 * two integer codes, Status and ExtraServiceId, or from the note fields. Status maps to a
 * localization key that StatusShow resolves. ExtraServiceId picks both a name key and a fixed
 * English name, and it switches on exactly one of the IsShowValue* flags for ids 1 to 4 and 8. The
 * note fields are combined with fallbacks so the text shown is never null.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Extensions;

namespace SollaTro.Core.Dto.Payment;

public class ExtraServiceHistoryDto 
{
    public string Id { get; set; }

    public int Status { get; set; }
    public string ServiceDetails { get; set; }
    public string MachineId { get; set; }
    /// <summary>
    /// Both blank and "0" count as having no machine and display as an empty string. Any other
    /// value is shown unchanged.
    /// </summary>
    public string MachineIdDisplay => string.IsNullOrWhiteSpace(MachineId) || MachineId == "0" ? string.Empty : MachineId;
    public int ExtraServiceId { get; set; }
    public string Note { get; set; }
    public string StaffNote { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime LastModifiedAt { get; set; }
    public string PackageName { get; set; }
    public string PackageDescription { get; set; }


    /// <summary>
    /// Codes 1 to 5 map to pending, in progress, approved, rejected and closed. Any other code,
    /// including 0, falls through to the unknown key.
    /// </summary>
    public string StatusTextKey
    {
        get
        {
            switch(Status)
            {
                case 1:
                    return "ExtraService.History.StatusPending";
                case 2:
                    return "ExtraService.History.StatusInProgress";
                case 3:
                    return "ExtraService.History.StatusApproved";
                case 4:
                    return "ExtraService.History.StatusRejected";
                case 5:
                    return "ExtraService.History.StatusClosed";
                default:
                    return "ExtraService.History.StatusUnknown";
            }
        }
    }

    /// <summary>
    /// Resolves the key on every read, so the text follows whatever Localization.Get returns at
    /// that moment.
    /// </summary>
    public string StatusShow => Localization.Get(StatusTextKey);

    /// <summary>
    /// Ids 1 to 8 each have their own key. Any other id reuses the status-unknown key rather than a
    /// separate name-unknown key.
    /// </summary>
    public string ExtraServiceNameKey
    {
        get
        {
            return ExtraServiceId switch
            {
                1 => "ExtraService.History.NameExpandMachine",
                2 => "ExtraService.History.NameExpandStorage",
                3 => "ExtraService.History.NameOpenPort",
                4 => "ExtraService.History.NameNvlink",
                5 => "ExtraService.History.NameParsec",
                6 => "ExtraService.History.NameHardware",
                7 => "ExtraService.History.NameLicense",
                8 => "ExtraService.History.NameReport",
                _ => "ExtraService.History.StatusUnknown",
            };
        }
    }

    /// <summary>
    /// Hard-coded English counterpart of ExtraServiceNameKey, using the same id mapping. Unknown
    /// ids show "...".
    /// </summary>
    public string ExtraServiceName
    {
        get
        {
            return ExtraServiceId switch
            {
                1 => "Expand machine threshold",
                2 => "Expand storage threshold (Z,Y drive)",
                3 => "Open port",
                4 => "NVLink request",
                5 => "Parsec support",
                6 => "Hardware change",
                7 => "License app",
                8 => "Report issues",
                _ => "...",
            };
        }
    }

    /// <summary>
    /// Each flag is true for a single id, so at most one of these five is true at a time. Ids 5, 6
    /// and 7 set none of them.
    /// </summary>
    public bool IsShowValueStorageThreshold => ExtraServiceId == 2;
    public bool IsShowValueImageThreshold => ExtraServiceId == 1;
    public bool IsShowValueNVlink => ExtraServiceId == 4;
    public bool IsShowValueReportIssue => ExtraServiceId == 8;
    public bool IsShowValueOpenPort => ExtraServiceId == 3;
    /// <summary>
    /// Report-issue requests (id 8) never count as having a request note, even when Note is filled.
    /// </summary>
    public bool HasRequestNote => ExtraServiceId != 8 && !string.IsNullOrWhiteSpace(Note);
    /// <summary>
    /// Normalizes a comma list: " 80, ,443 " splits into " 80", " ", "443 ". Trimming makes the
    /// middle entry empty, which is then dropped, giving "80, 443".
    /// </summary>
    public string OpenPortDisplay => string.IsNullOrWhiteSpace(ServiceDetails)
        ? string.Empty
        : string.Join(", ", ServiceDetails.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    /// <summary>
    /// A non-blank StaffNote takes priority. Otherwise Note is used, and a null Note becomes an
    /// empty string.
    /// </summary>
    public string DetailsText => string.IsNullOrWhiteSpace(StaffNote) ? Note ?? string.Empty : StaffNote;
    /// <summary>
    /// Shows "..." until staff have written a non-blank note.
    /// </summary>
    public string ReportResponse => string.IsNullOrWhiteSpace(StaffNote) ? "..." : StaffNote;
}
