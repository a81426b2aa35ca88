/*
 * Shows a confirm dialog. Once loaded, it can move Cancel to the end of its panel, then gathers
 * the buttons with class "confirmChoice" and emphasizes the default one. Moving the pointer over a
 * choice emphasizes that choice instead. Each emphasis repaints every choice, writes
 * ConfirmIsDefault back to the view model and focuses the button. Escape runs the cancel command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using System;
using System.Linq;
using SollaTro.App.ViewModels.DialogsCommon;

namespace SollaTro.App.Views.DialogsCommon;

public partial class ConfirmDialogView : UserControl
{
    private Button[] _choices = Array.Empty<Button>();
    private Button? _emphasized;

    public ConfirmDialogView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        var viewModel = DataContext as ConfirmDialogViewModel;
        if (viewModel?.CancelOnRight == true) MoveCancelToTheRight();

        // Choices are gathered after any reordering; with none found, nothing is emphasized.
        _choices = this.GetVisualDescendants().OfType<Button>().Where(button => button.Classes.Contains("confirmChoice")).ToArray();
        if (_choices.Length == 0) return;

        var defaultChoice = viewModel?.ConfirmIsDefault == true ? ConfirmButton : CancelButton;
        if (defaultChoice != null) Emphasize(defaultChoice);
    }

    private void MoveCancelToTheRight()
    {
        if (CancelButton?.Parent is not Panel parent) return;

        // Removing and re-adding makes Cancel the panel's last child.
        parent.Children.Remove(CancelButton);
        parent.Children.Add(CancelButton);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (DataContext is not ConfirmDialogViewModel viewModel) return;

        if (e.Key == Key.Escape)
        {
            // Marking Escape handled stops the key from routing further.
            e.Handled = true;
            viewModel.CancelCommand.Execute(null);
        }
    }

    private void OnChoicePointerMoved(object? sender, PointerEventArgs e)
    {
        if (sender is Button button) Emphasize(button);
    }

    private void Emphasize(Button button)
    {
        // Repeated pointer moves over the same button skip the repaint.
        if (_emphasized == button) return;

        _emphasized = button;
        foreach (var choice in _choices) ConfirmChoiceHover.Paint(choice, choice == button);
        // Emphasizing Cancel sets ConfirmIsDefault to false, so the flag follows the last
        // emphasized choice.
        if (DataContext is ConfirmDialogViewModel viewModel) viewModel.ConfirmIsDefault = button == ConfirmButton;
        if (!button.IsFocused) button.Focus();
    }
}
