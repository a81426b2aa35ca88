/*
 * Code-behind for the survey reward dialog. Escape runs the view model's cancel command when the
 * DataContext is a SurveyRewardDialogViewModel; every other key is left alone.
 */
using Avalonia.Controls;
using Avalonia.Input;
using SollaTro.App.ViewModels.Main.Promotion.Dialogs;

namespace SollaTro.App.Views.Main.Promotion.Dialogs;

public partial class SurveyRewardDialogView : UserControl
{
    public SurveyRewardDialogView()
    {
        InitializeComponent();
    }

    /// <summary>Escape cancels, as the survey dialog's earlier view did.</summary>
    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape && DataContext is SurveyRewardDialogViewModel viewModel)
            viewModel.CancelCommand.Execute(null);
    }
}
