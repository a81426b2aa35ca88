/*
 * Carries one support document between its DocumentEntity and the UI. The static Map copies the
 * entity's fields and adds two values derived from it: an administrator flag taken from the
 * caller's role, and an avatar path. Only IsAdministrator, Status, TypeObject and UpdatedByAvatar
 * raise change notifications. The other properties are plain auto-properties, so later changes to
 * them are not announced. The List* properties supply fixed choices for combo boxes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Entity.Public;
using SollaTro.Core.Entity.SupportPanel;
using SollaTro.Core.Enums.AppSupport;
using SollaTro.Core.Enums.SupportPanel;
using System;
using System.Collections.Generic;

namespace SollaTro.Core.Dto.Document;
public class DocumentDto:ObservableObject
{
    public int Id { get; set; }

    public string Name { get; set; }

    public SupportTeamEnum TypeSupport { get; set; }

    public string Description { get; set; }

    public string Reason { get; set; }

    public string Instruction { get; set; }

    public DateTime? CreatedAt { get; set; }

    public DateTime? UpdatedAt { get; set; }

    public string? CreatedBy { get; set; }

    public string? UpdatedBy { get; set; }

    public bool? ConIpLocal { get; set; }

    public bool? ConRdpWan { get; set; }

    public bool? ConImageExist { get; set; }

    public int? ConMenuBoot { get; set; }

    public int? ConDuration { get; set; }

    public int? ConStatusMachine { get; set; }
    /// <summary>
    /// Unlike the Con* and text fields above, this and the next three properties notify on set, so
    /// bound views refresh when they change.
    /// </summary>
    private bool _isAdministrator;
    public bool IsAdministrator { get => _isAdministrator; set { _isAdministrator = value;OnPropertyChanged(nameof(IsAdministrator)); } }

    private DocumentStatusEnum _status;
    public DocumentStatusEnum Status { get => _status; set { _status = value; OnPropertyChanged(nameof(Status)); } }
    private DocumentTypeEnum _typeObject;
    public DocumentTypeEnum TypeObject { get => _typeObject; set { _typeObject = value; OnPropertyChanged(nameof(TypeObject)); } }

    private string _updatedByAvatar;
    public string UpdatedByAvatar { get => _updatedByAvatar; set { _updatedByAvatar = value; OnPropertyChanged(nameof(UpdatedByAvatar)); } }

    /// <summary>
    /// Expression-bodied, so every read builds a new list. Two reads never return the same
    /// instance.
    /// </summary>
    public IReadOnlyList<ComboboxEntity> ListStatus => new List<ComboboxEntity>()
    {
        new ComboboxEntity("PUBLIC",DocumentStatusEnum.PUBLIC),
        new ComboboxEntity("DRAFT",DocumentStatusEnum.DRAFT),
    };
    public IReadOnlyList<ComboboxEntity> ListType => new List<ComboboxEntity>()
    {
        new ComboboxEntity("MACHINE",DocumentTypeEnum.MACHINE),
        new ComboboxEntity("USER",DocumentTypeEnum.USER),
        new ComboboxEntity("SOFTWARE",DocumentTypeEnum.SOFTWARE),
        new ComboboxEntity("OTHER",DocumentTypeEnum.OTHER),
    };
    
    public IReadOnlyList<ComboboxEntity> ListTeam => new List<ComboboxEntity>()
    {
        new ComboboxEntity("ALL", SupportTeamEnum.ALL),
        new ComboboxEntity("TECHNICAL", SupportTeamEnum.TECHNICAL),
        new ComboboxEntity("SOFTWARE", SupportTeamEnum.SOFTWARE),
    };

    /// <summary>
    /// Pairs display text with the integer stored in ConStatusMachine. The order here is the
    /// display order, not the numeric order. For example, "Running" is listed fifth but carries 2.
    /// </summary>
    public IReadOnlyList<VmStatusItem2> ListStatusMachine => new List<VmStatusItem2>()
    {
        new VmStatusItem2()
        {
            // The "___" entry carries a null Value, matching the nullable ConStatusMachine.
            // Choosing it leaves the condition unset rather than storing a number.
            Text="___",
            Value=null
        },
       new VmStatusItem2()
        {
            Text="Saved",
            Value=6
        },
        new VmStatusItem2()
        {
            Text="Off",
            Value=3
        },
        new VmStatusItem2()
        {
            Text="Starting",
            Value=10
        },
        new VmStatusItem2()
        {
           Text="Processing",
           Value=13
        },
        new VmStatusItem2()
        {
            Text="Running",
            Value=2
        },
        new VmStatusItem2()
        {
            Text="Other",
            Value=1
        },
        new VmStatusItem2()
        {
            Text="Reset",
            Value=11
        },
    };

    /// <summary>
    /// Same pattern as ListStatusMachine, for ConMenuBoot. Null stands for no choice, and 1 and 2
    /// are the two concrete options.
    /// </summary>
    public IReadOnlyList<VmStatusItem2> ListMenuboot => new List<VmStatusItem2>()
    {
        new VmStatusItem2()
        {
            Text="___",
            Value=null
        },
       new VmStatusItem2()
        {
            Text="Hyper-V",
            Value=1
        },
       new VmStatusItem2()
        {
            Text="Customer",
            Value=2
        },

    };

    /// <summary>
    /// Returns null for a null entity instead of throwing, so callers must handle a null result.
    /// The role argument is used only to set IsAdministrator.
    /// </summary>
    public static DocumentDto Map(DocumentEntity result, RoleUserEnum roleUserEnum)
    {
        if (result == null) return null;
        // IsAdministrator is true only for RoleUserEnum.ADMINISTRATOR. UpdatedByAvatar is built by
        // concatenation: UpdatedBy "abc" gives "/abc.jpg". A null UpdatedBy concatenates as empty
        // and gives "/.jpg".
        return new DocumentDto()
        {
            Id=result.Id,
            Name = result.Name,
            Status=result.Status,
            TypeSupport=result.TypeSupport,
            Description=result.Description,
            Instruction=result.Instruction,
            CreatedAt=result.CreatedAt,
            CreatedBy=result.CreatedBy,
            UpdatedAt=result.UpdatedAt,
            UpdatedBy=result.UpdatedBy,
            Reason=result.Reason,
            TypeObject=result.TypeObject,
            ConDuration=result.ConDuration,
            ConImageExist=result.ConImageExist,
            ConIpLocal=result.ConIpLocal,
            ConMenuBoot=result.ConMenuBoot,
            ConRdpWan=result.ConRdpWan,
            ConStatusMachine = result.ConStatusMachine,
            IsAdministrator = roleUserEnum == RoleUserEnum.ADMINISTRATOR,
            UpdatedByAvatar = "/" + result.UpdatedBy + ".jpg"
        };
    }
}
