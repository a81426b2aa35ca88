/*
 * Lists the two tabs of the extra-service page: adding a service and history.
 */
namespace SollaTro.App.ViewModels.Main.ExtraService;

public enum ExtraServiceTab
{
    AddService,
    History,
}
