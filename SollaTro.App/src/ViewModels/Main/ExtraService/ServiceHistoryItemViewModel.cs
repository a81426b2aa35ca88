using SollaTro.Core.Dto.Payment;

namespace SollaTro.App.ViewModels.Main.ExtraService;

/// <summary>One extra-service request or issue report as the history rows show it, over ExtraServiceHistoryDto.</summary>
public sealed class ServiceHistoryItemViewModel(ExtraServiceHistoryDto dto)
{
    public string Id => dto.Id;
    public int Status => dto.Status;
    public string StatusKey => dto.StatusTextKey;
    public string? ServiceName => dto.PackageName;
    public string ServiceTypeKey => dto.ExtraServiceNameKey;
    public DateTime CreatedAt => dto.CreatedAt;
    /// <summary>Approved, rejected or closed requests finished at their last change.</summary>
    public DateTime? CompletedAt => dto.Status >= 3 ? dto.LastModifiedAt : null;
    public bool IsHours => false;
    public bool IsDays => false;
    public bool IsCredit => false;
    public decimal? Amount => null;
    public decimal? CreditAmount => null;
    public bool HasTarget => !string.IsNullOrEmpty(dto.MachineIdDisplay);
    public string TargetName => dto.MachineIdDisplay;
    public string? TargetDetail => dto.PackageDescription;
    public string? Details => dto.ServiceDetails;
    public bool ShowDetails => !string.IsNullOrWhiteSpace(Details);
    public bool ShowFallbackDetails => !ShowDetails;
    /// <summary>The staff's answer, else the user's own note.</summary>
    public string? Message => string.IsNullOrWhiteSpace(dto.StaffNote) ? dto.Note : dto.StaffNote;
}
