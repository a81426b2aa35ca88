/*
 * Four email notification toggles, all false on a new instance.
 */
namespace SollaTro.Core.Entity.Settings;

public class EmailNotificationSettingsEntity
{
    public bool Billing { get; set; }
    public bool MachineStatus { get; set; }
    public bool Promotion { get; set; }
    public bool Advertisement { get; set; }
}
