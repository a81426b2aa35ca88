/*
 * Limits the two-factor code box to digits and lets Enter run the view model's confirm command.
 * Once loaded, it finds the text box named CodeTextBox and attaches tunneling handlers, so they
 * run before the box processes the input.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using SollaTro.App.ViewModels.Starter;

namespace SollaTro.App.Views.Starter;

public partial class TwoFactorView : UserControl
{
    public TwoFactorView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        var codeBox = this.GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault(t => t.Name == "CodeTextBox");
        // If no box with that name is found, no handlers are attached and input goes unfiltered.
        codeBox?.AddHandler(InputElement.TextInputEvent, CodeTextBox_TextInput, RoutingStrategies.Tunnel);
        codeBox?.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter || DataContext is not TwoFactorViewModel vm) return;
        // When confirming is not allowed, Enter stays unhandled and reaches the box.
        if (!vm.ConfirmCommand.CanExecute(null)) return;
        e.Handled = true;
        vm.ConfirmCommand.Execute(null);
    }

    private void CodeTextBox_TextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text)) return;
        foreach (var ch in e.Text)
        {
            // One non-digit rejects the whole input text, so "12a" inserts nothing.
            if (!char.IsDigit(ch))
            {
                e.Handled = true;
                return;
            }
        }
    }
}
