/*
 * Relays the survey reward dialog's outcome from its view model to whatever hosts this Avalonia
 * control. When the DataContext changes, the control moves its DialogResultChanged subscription
 * from the old SurveyRewardDialogViewModel to the new one. Pressing Escape runs that view model's
 * cancel command, and each result the view model raises is raised again from the control with the
 * control itself as sender.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.Services;
using SollaTro.App.ViewModels.Main.Promotion.Dialogs;

namespace SollaTro.App.Views.Main.Promotion;

public partial class SurveyRewardDialog : UserControl
{
    /// <summary>
    /// Сообщает родительскому диалогу результат.
    /// </summary>
    public event EventHandler<DialogResult?>? DialogResultChanged;

    public SurveyRewardDialog()
    {
        InitializeComponent();
    }


    protected override void OnPropertyChanged(Avalonia.AvaloniaPropertyChangedEventArgs change)
    {
        if (change.Property == DataContextProperty)
        {
            // Unsubscribing first keeps a replaced view model from still sending results through
            // this control.
            if (change.OldValue is SurveyRewardDialogViewModel oldDialogViewModel)
                oldDialogViewModel.DialogResultChanged -= this.OnResult;

            if (this.DataContext is SurveyRewardDialogViewModel dialogViewModel)
                dialogViewModel.DialogResultChanged += this.OnResult;
        }
        base.OnPropertyChanged(change);
    }

    private void OnKeyDown (object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape && this.DataContext is SurveyRewardDialogViewModel viewModel)
            viewModel.CancelCommand.Execute(null);
    }

    private void OnResult (object? sender, DialogResult? result)
    {
		this.DialogResultChanged?.Invoke(this, result);
	}
}
