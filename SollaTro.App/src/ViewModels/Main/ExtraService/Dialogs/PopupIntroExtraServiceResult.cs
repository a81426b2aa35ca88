/*
 * Immutable record carrying one boolean, GoToRecharge, compared by value equality.
 */
namespace SollaTro.App.ViewModels.Main.ExtraService.Dialogs;

public sealed record PopupIntroExtraServiceResult(bool GoToRecharge);
