/*
 * Lists the seven settings tabs, numbered implicitly from Account through About.
 */
namespace SollaTro.App.ViewModels.Main.Settings;

public enum SettingsTab
{
    Account,
    General,
    Notifications,
    InvoiceBilling,
    Security,
    Update,
    About,
}
