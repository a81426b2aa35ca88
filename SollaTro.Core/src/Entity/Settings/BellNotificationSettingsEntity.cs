/*
 * Bell notification toggles: Email and Push start true, and the five event flags start false until
 * someone sets them.
 */
namespace SollaTro.Core.Entity.Settings;

public class BellNotificationSettingsEntity
{
    public bool Email { get; set; } = true;    
    public bool Push { get; set; } = true;
    public bool BootSuccess { get; set; }
    public bool Recharge { get; set; }
    public bool BalanceChange { get; set; }
    public bool Promotion { get; set; }
    public bool Advertisement { get; set; }
}
