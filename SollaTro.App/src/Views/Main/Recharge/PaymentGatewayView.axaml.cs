using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using System.Linq;

namespace SollaTro.App.Views.Main.Recharge;

/// <summary>
/// Code-behind for PaymentGatewayView with numeric validation on amount field
/// </summary>
public partial class PaymentGatewayView : UserControl
{
    private ScrollViewer? _contentScrollViewer;

    public PaymentGatewayView()
    {
        InitializeComponent();

        // Subscribe to Loaded event to ensure visual tree is fully initialized
        Loaded += OnLoaded;
    }

    /// <summary>
    /// Loaded can fire again after the view is detached and reattached, which adds the handlers a
    /// second time.
    /// </summary>
    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // Now that the control is loaded, we can safely find the AmountTextBox
        var amountTextBox = this.GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault(t => t.Name == "AmountTextBox");

        // If no TextBox named AmountTextBox is in the visual tree at load, no filtering is
        // attached and the field accepts any input.
        if (amountTextBox != null)
        {
            // Add tunneling handlers to intercept input before TextBox processes it
            amountTextBox.AddHandler(InputElement.TextInputEvent, AmountTextBox_TextInput, RoutingStrategies.Tunnel);
            // Tunneling lets this run before the TextBox accepts the dropped text; a bubbling
            // handler would see the drop only after it was applied.
            amountTextBox.AddHandler(DragDrop.DropEvent, AmountTextBox_Drop, RoutingStrategies.Tunnel);
        }

        // Find ScrollViewer for scrolling to bottom on recharge button click
        _contentScrollViewer = this.GetVisualDescendants()
            .OfType<ScrollViewer>()
            .FirstOrDefault(s => s.Name == "ContentScrollViewer");
    }

    /// <summary>
    /// Handles text input on AmountTextBox - filters to numeric only
    /// Uses tunneling to intercept input before TextBox processes it
    /// </summary>
    private void AmountTextBox_TextInput(object? sender, TextInputEventArgs e)
    {
        // Early exit if no text entered
        if (string.IsNullOrEmpty(e.Text))
            return;

        // Check each character in the input
        foreach (var c in e.Text)
        {
            // Reject if character is not a digit
            // This prevents non-numeric characters, special characters, and currency symbols
            if (!char.IsDigit(c))
            {
                // A single non-digit anywhere rejects the whole input chunk, so mixed text like
                // "12a" inserts nothing rather than just the digits.
                e.Handled = true; // Mark as handled to prevent default processing
                return;
            }
        }
    }

    /// <summary>
    /// Handles paste from clipboard on AmountTextBox
    /// Blocks paste entirely
    /// </summary>
    private void AmountTextBox_PastingFromClipboard(object? sender, RoutedEventArgs e)
    {
        // Block paste entirely in this simple implementation
        // Users can type numbers manually which is sufficient for payment amounts
        e.Handled = true;
    }

    /// <summary>
    /// Handles drop events on AmountTextBox - blocks dropped text
    /// This prevents users from dragging text into the field
    /// </summary>
    private void AmountTextBox_Drop(object? sender, DragEventArgs e)
    {
        // Mark drop as handled to prevent default behavior
        e.Handled = true;
    }

    /// <summary>
    /// Handles recharge button click - scroll to bottom to show action buttons
    /// </summary>
    private void RechargeButton_Click(object? sender, RoutedEventArgs e)
    {
        // Does nothing when ContentScrollViewer was not found or the view has not loaded yet,
        // since the field stays null until OnLoaded runs.
        _contentScrollViewer?.ScrollToEnd();
    }
}
