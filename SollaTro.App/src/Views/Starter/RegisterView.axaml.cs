/*
 * Code-behind for a registration view that restricts a phone text box to digits and keeps a
 * country popup list in step with the view model. On load, it attaches a text-input filter and a
 * text-changed cleanup to the phone box, once only. When the country popup opens, it preselects
 * the current country with a guard flag set, so the selection handler does not send that change
 * back as a command. It then queues focus to the search box. Selections the user makes in the list
 * run SelectCountryCommand.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Helper;

namespace SollaTro.App.Views.Starter;

public partial class RegisterView : UserControl
{
    /// <summary>Avoids SelectedItem ↔ SelectCountryCommand feedback loops.</summary>
    private bool _syncingCountrySelection;
    /// <summary>
    /// Set after the first attach so a later Loaded event does not add the phone handlers a second
    /// time.
    /// </summary>
    private bool _phoneFilterAttached;

    public RegisterView()
    {
        InitializeComponent();

        Loaded += OnLoaded;
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        if (this.FindControl<TextBox>("PhoneBox") is not { } phoneBox
            || _phoneFilterAttached)
        {
            return;
        }

        _phoneFilterAttached = true;

        // Keep only numeric input.
        phoneBox.AddHandler(
            InputElement.TextInputEvent,
            PhoneBox_TextInput,
            RoutingStrategies.Tunnel);
        // Strips non-digits from text that reaches the box without passing through the TextInput
        // filter.
        phoneBox.TextChanged += (_, _) => KeepPhoneDigits(phoneBox);
    }

    private static void PhoneBox_TextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text))
        {
            return;
        }

        // Blocks the whole input chunk if any character is not a digit, so "12a" is rejected
        // entirely rather than trimmed to "12".
        if (e.Text.Any(character => !char.IsDigit(character)))
        {
            e.Handled = true;
        }
    }

    private static void KeepPhoneDigits(TextBox phoneBox)
    {
        var source = phoneBox.Text ?? string.Empty;
        var digits = new string(source.Where(char.IsDigit).ToArray());

        // Returning here ends the cycle, because the Text assignment below raises TextChanged
        // again.
        if (digits == source)
        {
            return;
        }

        // Clamps the caret to the shorter text, so "12-34" with the caret at 5 becomes "1234" with
        // the caret at 4.
        var caretIndex = Math.Min(phoneBox.CaretIndex, digits.Length);

        phoneBox.Text = digits;
        phoneBox.CaretIndex = caretIndex;
    }

    private void CountryPopup_Opened(object? sender, EventArgs e)
    {
        var searchBox = this.FindControl<TextBox>("CountrySearchBox");

        if (DataContext is not RegisterViewModel vm
            || this.FindControl<ListBox>("CountryList") is not { } list)
        {
            return;
        }

        _syncingCountrySelection = true;

        try
        {
            list.SelectedItem = vm.FilteredCountries.FirstOrDefault(
                c =>
                    c.Code == vm.Country);
            if (list.SelectedItem is not null)
            {
                list.ScrollIntoView(list.SelectedItem);
            }
        }
        finally
        {
            _syncingCountrySelection = false;
        }

        // Focus is queued on the dispatcher at Input priority rather than set inside the Opened
        // handler.
        Avalonia.Threading.Dispatcher.UIThread.Post(
            () => searchBox?.Focus(),
            Avalonia.Threading.DispatcherPriority.Input);
    }

    private void CountryList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Ignores changes made by CountryPopup_Opened and selections that are not a PhoneCountry,
        // such as a cleared selection.
        if (_syncingCountrySelection
            || sender is not ListBox list
            || list.SelectedItem is not PhoneCountry country
            || DataContext is not RegisterViewModel vm
        )
        {
            return;
        }

        vm.SelectCountryCommand.Execute(country);
    }
}
