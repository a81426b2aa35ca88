/*
 * Defines a machine context-menu entry whose label is localized from a resource key chosen by its
 * type. Setting TypeContextMenu looks the key up and stores the translated text in Name. MachineId
 * identifies the machine the entry acts on.
 */
namespace SollaTro.Core.Dto.Content.Machine;

using SollaTro.Core.Enums.Tasks;

public class MachineItemContextMenuDto : BaseContextMenuDto
{
    private TypeMachineContextMenuEnum _typeContextMenu;

    public long MachineId { get; set; }

    public string NameKey
    {
        get
        {
            // The keys do not follow the enum names: DEACTIVE maps to "Deactivate", FIXED_RENTAL
            // to "RentalPlan" and ACTIVATE_LICENSE to "SoftwareLicense". Any type not listed gets
            // "Machine.Menu.Unknown".
            return this.TypeContextMenu switch
            {
                TypeMachineContextMenuEnum.CHANGE_PACKAGE => "Machine.Menu.ChangePackage",
                TypeMachineContextMenuEnum.CLONE => "Machine.Menu.Clone",
                TypeMachineContextMenuEnum.DEACTIVE => "Machine.Menu.Deactivate",
                TypeMachineContextMenuEnum.FIXED_RENTAL => "Machine.Menu.RentalPlan",
                TypeMachineContextMenuEnum.REMOVE => "Machine.Menu.Remove",
                TypeMachineContextMenuEnum.RENEWAL => "Machine.Menu.Renewal",
                TypeMachineContextMenuEnum.SNAPSHOT => "Machine.Menu.Snapshot",
                TypeMachineContextMenuEnum.SETTINGS => "Machine.Menu.Settings",
                TypeMachineContextMenuEnum.OPEN_PORT => "Machine.Menu.OpenPort",
                TypeMachineContextMenuEnum.RESET => "Machine.Menu.Reset",
                TypeMachineContextMenuEnum.DOWNLOAD_RDP => "Machine.Menu.DownloadRdp",
                TypeMachineContextMenuEnum.ACTIVATE_LICENSE => "Machine.Menu.SoftwareLicense",
                _ => "Machine.Menu.Unknown",
            };
        }
    }

    public TypeMachineContextMenuEnum TypeContextMenu
    {
        get
        {
            return this._typeContextMenu;
        }

        set
        {
            this._typeContextMenu = value;
            this.ProcessDefault();
        }
    }

    private void ProcessDefault()
    {
        // The text is resolved once, when the type is assigned, so a later language change does
        // not update Name until TypeContextMenu is set again.
        this.Name = Localization.Get(NameKey);
    }
}
