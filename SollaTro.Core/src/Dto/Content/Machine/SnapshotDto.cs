/*
 * Holds a VM snapshot record for display, copied field by field from VmMachineSnapshot by Map. It
 * exposes flags that drive the progress display. It also offers a menu of two entries, Modify and
 * Remove, which is hidden while the snapshot is requested or still being created.
 */
namespace SollaTro.Core.Dto.Content.Machine;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Enums.Machine;
using SollaTro.Core.Enums.Tasks;

public class SnapshotDto
{
    public int Id { get; set; }

    public int VmMachineId { get; set; } = 0;

    public string? Name { get; set; } = null;

    public string? Description { get; set; } = null;

    public string? VhdxPath { get; set; } = null;

    public SnapshotStatus Status { get; set; }

    public decimal LoadingProgress { get; set; } = 0;

    public bool VhdxRemoved { get; set; } = false;

    public bool Deleted { get; set; } = false;

    public DateTime? CreatedAt { get; set; } = null;

    public string? CreatedBy { get; set; } = null;

    public DateTime? LastModifiedAt { get; set; } = null;

    public string? LastModifiedBy { get; set; } = null;

    public string? ImageName { get; set; } = null;

    public string? ComputerName { get; set; } = null;

    public string? IpAddress { get; set; } = null;

    public string? MacAddress { get; set; } = null;

    // = Custom =
    public static SnapshotDto Map(VmMachineSnapshot result)
    {
        // Null input gives null output.
        if (result is null)
        {
            return null;
        }
        else
        {
            // This is a plain member-by-member copy, so a member added to the DTO stays at its
            // default unless a line is added here.
            return new SnapshotDto
            {
                Id = result.Id,
                VmMachineId = result.VmMachineId,
                Name = result.Name,
                Description = result.Description,
                VhdxPath = result.VhdxPath,
                Status = result.Status,
                LoadingProgress = result.LoadingProgress,
                VhdxRemoved = result.VhdxRemoved,
                Deleted = result.Deleted,
                CreatedAt = result.CreatedAt,
                CreatedBy = result.CreatedBy,
                LastModifiedAt = result.LastModifiedAt,
                LastModifiedBy = result.LastModifiedBy,
                ImageName = result.ImageName,
                ComputerName= result.ComputerName,
                IpAddress = result.IpAddress,
                MacAddress = result.MacAddress
            };
        }
    }

    /// <summary>
    /// Each snapshot owns its two entries. Their Name values come from the TypeContextMenu setter,
    /// and IsEnabled starts true.
    /// </summary>
    public ObservableCollection<SnapshotContextMenuDto> _contextMenu = new ObservableCollection<SnapshotContextMenuDto>()
    {
        new SnapshotContextMenuDto() { TypeContextMenu = SnapshotContextMenuEnum.MODIFY, Icon = "IconEdit", IsEnabled = true },
        new SnapshotContextMenuDto() { TypeContextMenu = SnapshotContextMenuEnum.REMOVE, Icon = "IconDelete", IsEnabled = true }
    };

    public ObservableCollection<SnapshotContextMenuDto> GetMenuContext
    {
        get
        {
            // This is the same condition as IsCreating, so the two must change together. While it
            // holds, each read returns a fresh empty collection, so no menu appears.
            if (this.Status == SnapshotStatus.REQUEST || this.Status == SnapshotStatus.CREATING)
            {
                return new ObservableCollection<SnapshotContextMenuDto>();
            }
            else
            {
                // Each entry is stamped with this snapshot's Id before the owned collection itself
                // is returned, so the same instance comes back on every read.
                foreach (SnapshotContextMenuDto t in this._contextMenu)
                {
                    t.SnapshotId = this.Id;
                }
                return this._contextMenu;
            }
        }
    }

    public bool IsCreating
    {
        get
        {
            return this.Status == SnapshotStatus.REQUEST || this.Status == SnapshotStatus.CREATING;
        }
    }

    public bool HavePercentProgress
    {
        get
        {
            // This is true for any positive progress, for example 0.5. It is independent of
            // Status, so a finished snapshot with leftover progress still reports true.
            return LoadingProgress > 0;
        }
    }
}
