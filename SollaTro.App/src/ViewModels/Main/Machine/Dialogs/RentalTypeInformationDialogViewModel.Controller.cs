/*
 * Lets the rental-type information dialog close itself through its controller when dismissed.
 */
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services;
using SollaTro.App.ViewModels.Dialogs;
using SollaTro.Core.Dto.Content.Control;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class RentalTypeInformationDialogViewModel : DialogViewModelBase
{
	[RelayCommand]
	private void Dismiss()
	{
		// Fire-and-forget: the discarded task means any failure in HideAsync is not seen by the
		// command.
		_ = Controller.HideAsync();
	}
}
