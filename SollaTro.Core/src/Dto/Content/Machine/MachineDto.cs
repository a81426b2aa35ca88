namespace SollaTro.Core.Dto.Content.Machine;

using System.ComponentModel;
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Enums.Rental;

/// <summary>
/// Client view of a rented machine: the server's machine record plus the flags the machine list,
/// its dialogs and the remote sessions read from it.
/// </summary>
public class MachineDto : MachineEntity, INotifyPropertyChanged
{
    private bool _isPasswordVisible;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsShuttingDown => Status == MachineStatus.SHUTTING_DOWN;

    public bool IsNoSupport => Status == MachineStatus.NO_SUPPORT;

    public bool IsOff => Status is MachineStatus.OFF or MachineStatus.SAVED or MachineStatus.OFF_FOR_CLONE;

    public bool IsRunning => Status == MachineStatus.RUNNING;

    public bool CanReportIssues => MachineConditions.CanReportIssuesStatus.Contains(Status);

    public bool IsSoftwareLicenseEnabled => SoftwareLicenseEnabled;

    public bool IsFixedPlan => FixedRental;

    public bool IsHourlyPlan => !FixedRental;

    public bool CanRenew => FixedRental;

    public bool IsHourlyBilling => !FixedRental;

    public bool IsFixedBilling => FixedRental;

    public bool IsOnline => IsMachineOnline;

    public bool IsStatusVisible => Status == MachineStatus.RUNNING;

    public bool IsExpired => FixedRental && EndDate is { } end && end < DateTime.UtcNow;

    public string Location => ServerGateway ?? string.Empty;

    public string PlanName => PackageName ?? string.Empty;

    public string PlanBadge => $"{NumberCard}x";

    /// <summary>Time left in the fixed-rental period, or empty for hourly rental.</summary>
    public string PlanRemaining => FixedRental && EndDate is { } end ? Span(end - DateTime.UtcNow) : string.Empty;

    public string RemainingTime => PlanRemaining;

    /// <summary>Running time of the current session, from the server's uptime.</summary>
    public string UsedTime => Span(TimeSpan.FromSeconds(Uptime));

    /// <summary>Time since the current session started.</summary>
    public string TotalTime => StartTime is { } start ? Span(DateTime.UtcNow - start) : Span(TimeSpan.Zero);

    public decimal? HourlyPrice => PriceHour > 0 ? PriceHour : null;

    public decimal Price => FixedRentalSpent ?? 0;

    private static string Span(TimeSpan span) =>
        span <= TimeSpan.Zero ? "00:00" : span.TotalDays >= 1 ? $"{(int)span.TotalDays}d {span:hh\\:mm}" : $"{(int)span.TotalHours:00}:{span:mm}";

    public bool HasRemotePassword => !string.IsNullOrEmpty(RemotePassword);

    /// <summary>The remote desktop address as host:port, or the host alone when no port is set.</summary>
    public string Address => RemotePort > 0 ? $"{RemoteAddress}:{RemotePort}" : RemoteAddress ?? string.Empty;

    public bool IsPasswordVisible
    {
        get => _isPasswordVisible;
        set
        {
            if (_isPasswordVisible == value) return;
            _isPasswordVisible = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPasswordVisible)));
        }
    }

    public void ToggleRemotePasswordVisible() => IsPasswordVisible = !IsPasswordVisible;

    /// <summary>Copies a machine record from the list reply; null stays null.</summary>
    public static MachineDto Map(MachineEntity entity)
    {
        if (entity is null) return null;
        var dto = new MachineDto();
        foreach (var p in typeof(MachineEntity).GetProperties())
            if (p.CanRead && p.CanWrite) p.SetValue(dto, p.GetValue(entity));
        return dto;
    }
}
