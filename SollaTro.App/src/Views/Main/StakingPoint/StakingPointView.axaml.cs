/*
 * Restricts the amount NumericUpDown's inner text box to whole-number digits. When the control
 * loads, its template is applied so the inner TextBox can be found. A tunnelling text-input
 * handler then rejects any keystroke whose resulting text would not survive filtering. A
 * TextChanged handler rewrites any other invalid text, such as pasted content, to its filtered
 * form.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using System;
using System.Linq;
using System.Text;

namespace SollaTro.App.Views.Main.StakingPoint;

public partial class StakingPointView : UserControl
{
    public StakingPointView()
    {
        InitializeComponent();
    }

    private void OnAmountInputLoaded(object? sender, RoutedEventArgs e)
    {
        if (sender is not NumericUpDown numericUpDown)
        {
            return;
        }

        // The template is applied first so the visual descendants exist; otherwise the TextBox may
        // not be found and no filtering gets attached.
        numericUpDown.ApplyTemplate();
        var textBox = numericUpDown.GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault();

        if (textBox is null)
        {
            return;
        }

        // Tunnel routing lets the handler mark input as handled before the TextBox inserts it.
        textBox.AddHandler(InputElement.TextInputEvent, OnAmountTextInput, RoutingStrategies.Tunnel);
        textBox.TextChanged += (_, _) => SanitizeAmountText(textBox);
    }

    private static void OnAmountTextInput(object? sender, TextInputEventArgs e)
    {
        if (sender is not TextBox textBox || string.IsNullOrEmpty(e.Text))
        {
            return;
        }

        var nextText = InsertAtCaret(textBox, e.Text);
        if (!IsAmountText(nextText))
        {
            e.Handled = true;
        }
    }

    private static void SanitizeAmountText(TextBox textBox)
    {
        var currentText = textBox.Text ?? string.Empty;
        if (IsAmountText(currentText))
        {
            return;
        }

        var filteredText = FilterAmount(currentText);
        // The caret is clamped because filtering can shorten the text.
        var caretIndex = Math.Min(textBox.CaretIndex, filteredText.Length);
        textBox.Text = filteredText;
        textBox.CaretIndex = caretIndex;
    }

    private static string InsertAtCaret(TextBox textBox, string incoming)
    {
        var current = textBox.Text ?? string.Empty;
        var start = Math.Clamp(textBox.SelectionStart, 0, current.Length);
        var end = Math.Clamp(textBox.SelectionEnd, 0, current.Length);

        if (end < start)
        {
            (start, end) = (end, start);
        }

        // Example: for "125" with selection 1..2, typing "9" gives "195".
        return current[..start] + incoming + current[end..];
    }

    private static bool IsAmountText(string text) => FilterAmount(text) == text;

    /// <summary>
    /// Keeps digits, drops other characters and cuts off at the first comma or period, so "1a2.50"
    /// becomes "12".
    /// </summary>
    private static string FilterAmount(string text)
    {
        var builder = new StringBuilder(text.Length);

        foreach (var character in text)
        {
            if (char.IsDigit(character))
            {
                builder.Append(character);
                continue;
            }

            if (character is ',' or '.')
            {
                break;
            }
        }

        return builder.ToString();
    }

}
