using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.VisualTree;
using System.Linq;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

/// <summary>
/// Applies integer only editing to a <see cref="NumericUpDown"/>'s inner text box,
/// so it rejects decimal separators and pasted decimals as they are typed.
/// </summary>
/// <remarks>
/// Only the editable text box the user types into is touched; the spinner
/// buttons are a different child of the control so they keep working.
/// </remarks>
internal static class IntegerUpDown
{
    /// <summary>Wires integer only editing onto <paramref name="input"/>'s text box.</summary>
    public static void Attach(NumericUpDown input)
    {
        // Build the template so the editable text box is in the visual tree.
        input.ApplyTemplate();

        var textBox = input.GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault();

        // Without a text box in the template, the control is left unrestricted.
        if (textBox is null)
            return;

        // Reject decimal and other non digit input outright, before the text box
        // handles it, so the underlying value stays an integer.
        textBox.AddHandler(InputElement.TextInputEvent, OnTextInput,
            RoutingStrategies.Tunnel);

        // Any value change we ignore above can reintroduce a separator (for example a
        // locale specific paste), so the text is reduced to its digits as a last resort.
        textBox.TextChanged += (_, _) => KeepWholeNumber(textBox);
    }

    private static void OnTextInput(object? sender, TextInputEventArgs e)
    {
        // Empty input has nothing to reject.
        if (string.IsNullOrEmpty(e.Text))
            return;

        // Reject any input carrying a non digit, not just a lone decimal separator,
        // so a pasted value such as "3.75" is discarded whole.
        if (e.Text.Any(character => !char.IsDigit(character)))
            e.Handled = true;
    }

    /// <summary>
    /// Strips anything that is not a whole number and restores the caret.
    /// </summary>
    private static void KeepWholeNumber(TextBox textBox)
    {
        // A null Text is treated as empty, and empty text needs no change.
        var text = textBox.Text ?? string.Empty;
        var wholeNumber = WholeNumber(text);

        // Setting Text below raises TextChanged again. This check ends that second pass, because
        // the reduced text is already whole.
        if (wholeNumber == text)
            return;

        // The reduced text can be shorter than the caret position, so the index is clamped. For
        // example, "12.5" with the caret at 4 becomes "12", and the caret moves to 2.
        var caretIndex = Math.Min(textBox.CaretIndex, wholeNumber.Length);

        textBox.Text = wholeNumber;
        // The caret is restored after Text is assigned, because the assignment can move it.
        textBox.CaretIndex = caretIndex;
    }

    /// <summary>Removes any decimal separator, fraction and non digit characters.</summary>
    internal static string WholeNumber(string text)
    {
        // A decimal separator truncates the value to the whole part when one has been
        // typed or pasted.
        var separator = text.IndexOfAny(new[] { '.', ',' });
        if (separator >= 0)
            text = text[..separator];

        // After the cut, only digits remain, so "a12b.9" becomes "12".
        return new string(text.Where(char.IsDigit).ToArray());
    }
}
