/*
 * Binds the rental-type information dialog to the generic dialog service base, using
 * RentalTypeInformationDialogViewModel as the view model and RentalTypeInformationDialog as the
 * view.
 */
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;
using System;

namespace SollaTro.App.Services.Packages;

public class RentalTypeInformationDialogService : DialogServiceBase<RentalTypeInformationDialogViewModel, RentalTypeInformationDialog>
{
	/// <summary>
	/// Forwards its dependencies to the base unchanged.
	/// </summary>
	public RentalTypeInformationDialogService(IServiceProvider provider, ILocalizationService loc) : base(provider, loc)
	{
	}
}
