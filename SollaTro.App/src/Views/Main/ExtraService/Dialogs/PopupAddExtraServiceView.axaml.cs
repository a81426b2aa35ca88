/*
 * Keeps a ports text box limited to digits and commas: typed text is filtered on the tunnel route,
 * and every text change is rewritten through OpenPortInput.PortList.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SollaTro.App.ViewModels.Main.ExtraService.Dialogs;
using System.Linq;

namespace SollaTro.App.Views.Main.ExtraService.Dialogs;

public partial class PopupAddExtraServiceView : UserControl
{
    public PopupAddExtraServiceView()
    {
        InitializeComponent();
    }

    private void OnPortsLoaded(object sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (sender is not TextBox textBox)
            return;

        // Tunnel routing runs this handler before the TextBox inserts the text, so marking it
        // handled drops the input.
        textBox.AddHandler<TextInputEventArgs>(InputElement.TextInputEvent, OnPortsTextInput, RoutingStrategies.Tunnel);
        textBox.TextChanged += (_, __) => KeepPortList(textBox);
    }

    private static void OnPortsTextInput(object sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text))
            return;

        var hasInvalidCharacter = e.Text.Any(
            character => !char.IsDigit(character) && character != ',');

        if (hasInvalidCharacter)
            e.Handled = true;
    }

    private static void KeepPortList(TextBox textBox)
    {
        var text = textBox.Text ?? string.Empty;
        var cleaned = OpenPortInput.PortList(text);

        // This equality check stops the recursion, because assigning Text raises TextChanged
        // again.
        if (cleaned == text)
            return;

        // The cleaned text can be shorter than the old caret position. For example, a caret at 8
        // on text cleaned to 6 characters moves to 6.
        var caretIndex = System.Math.Min(textBox.CaretIndex, cleaned.Length);
        textBox.Text = cleaned;
        textBox.CaretIndex = caretIndex;
    }

}
