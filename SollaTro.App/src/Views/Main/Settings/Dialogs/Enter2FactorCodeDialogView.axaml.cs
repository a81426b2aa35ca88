using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using SollaTro.App.ViewModels.Main.Settings.Dialogs;

namespace SollaTro.App.Views.Main.Settings.Dialogs;

public partial class Enter2FactorCodeDialogView : UserControl
{
    public Enter2FactorCodeDialogView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // Находим TextBox кода и подписываемся на фильтр ввода (только цифры).
        // Также ловим Enter, чтобы подтвердить диалог так же, как кликом
        // по кнопке подтверждения.
        var box = this.GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault(t => t.Name == "CodeTextBox");
        // Tunnel routing sees input before the TextBox inserts it, so marking it handled keeps it
        // out.
        box?.AddHandler(TextInputEvent, CodeTextBox_TextInput, RoutingStrategies.Tunnel);
        if (box is not null)
            box.AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        if (DataContext is not Enter2FactorCodeDialogViewModel vm) return;
        // Otherwise Enter stays unhandled and keeps routing.
        if (!vm.ConfirmCommand.CanExecute(null)) return;
        // Handled first, so the markup's KeyDown handler on this control skips the bubbled Enter
        // and confirm runs once.
        e.Handled = true;
        vm.ConfirmCommand.Execute(null);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void CodeTextBox_TextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text)) return;

        // Пропускаем только цифры — отбрасываем весь вводимый текст, если
        // в нём есть хоть один не-цифровой символ.
        var text = e.Text;
        for (var i = 0; i < text.Length; i++)
        {
            if (!char.IsDigit(text[i]))
            {
                // The whole chunk is dropped: "12a" inserts nothing, not "12".
                e.Handled = true;
                return;
            }
        }
    }
}
