/*
 * Wraps the survey reward dialog content for its host. The control follows its DataContext and
 * listens to the current SurveyRewardDialogViewModel's DialogResultChanged, re-raising each result
 * with itself as sender. Escape maps to the view model's cancel command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.Services;
using SollaTro.App.ViewModels.Main.Promotion.Dialogs;

namespace SollaTro.App.Views.Main.Promotion;

public partial class SurveyRewardDialog : UserControl
{
	public event EventHandler<DialogResult?>? DialogResultChanged;

	public SurveyRewardDialog()
	{
		InitializeComponent();
	}

	protected override void OnPropertyChanged(Avalonia.AvaloniaPropertyChangedEventArgs change)
	{
		if (change.Property == DataContextProperty)
		{
			if (change.OldValue is SurveyRewardDialogViewModel oldDialogViewModel)
			{
				// The old handler is dropped so a replaced view model cannot report through this
				// control.
				oldDialogViewModel.DialogResultChanged -= OnResult;
			}
			if (DataContext is SurveyRewardDialogViewModel dialogViewModel)
			{
				dialogViewModel.DialogResultChanged += OnResult;
			}
		}
		base.OnPropertyChanged(change);
	}

	private void OnKeyDown(object? sender, KeyEventArgs e)
	{
		// Any other key, or a DataContext of another type, is ignored here.
		if (e.Key == Key.Escape && DataContext is SurveyRewardDialogViewModel viewModel)
		{
			viewModel.CancelCommand.Execute(null);
		}
	}

	private void OnResult(object? sender, DialogResult? result)
	{
		DialogResultChanged?.Invoke(this, result);
	}
}
