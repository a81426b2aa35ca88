/*
 * Holds a support ticket for a bound view. The descriptive fields are plain properties, while
 * Status raises a change notice through ObservableObject so that the view updates when it is set.
 * ListStatus supplies label and status pairs for choosing a status.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Public;
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.SupportPanel;

public class SupportPanelTicketEntity : ObservableObject
{
    public int Id { get; set; }
    public string? Category { get; set; }
    public string? Details { get; set; }
    public string Username { get; set; }
    public long? MachineId { get; set; }
    public DateTime CreatedAt { get; set; }
    public SupportTeamEnum SupportTeam { get; set; }
    public string Assignee { get; set; }
    public string Handler { get; set; }
    private TicketStatusEnum _status;
    public TicketStatusEnum Status
    {
        get => _status;
        set
        {
            _status = value;
            // The notice is raised on every set, even when the value is unchanged; the other
            // properties raise no notices at all.
            OnPropertyChanged(nameof(Status));
        }
    }

    /// <summary>
    /// Each read builds a new list of seven entries, and each entry's label matches its enum
    /// member's name.
    /// </summary>
    public IReadOnlyList<ComboboxEntity> ListStatus => new List<ComboboxEntity>()
    {
        new ("CREATED", TicketStatusEnum.CREATED),
        new ("NEW", TicketStatusEnum.NEW),
        new ("IN_PROGRESS", TicketStatusEnum.IN_PROGRESS),
        new ("ON_HOLD", TicketStatusEnum.ON_HOLD),
        new ("REJECTED", TicketStatusEnum.REJECTED),
        new ("RESOLVED", TicketStatusEnum.RESOLVED),
        new ("CLOSED", TicketStatusEnum.CLOSED)
    };
}
