/*
 * Finds the buttons with the confirmChoice class under a root, emphasizes one of them, and moves
 * the emphasis to whichever button the pointer moves over. Within a group, only the selected
 * button is painted emphasized. Painting sets the class and writes brushes onto the template's
 * Root and Foot borders and its content presenter. A static set stops a button from getting a
 * second pointer handler.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace SollaTro.App.Views.DialogsCommon;

/// <summary>
/// Hover behavior for confirm dialog buttons based on theme button styles.
/// Paints background, border and foreground accents.
/// </summary>
public static class ConfirmChoiceHover
{
    /// <summary>
    /// Holds the buttons that already have a PointerMoved handler from an earlier Attach call.
    /// </summary>
    private static readonly HashSet<Button> Attached = [];

    public static void Attach(Control root)
    {
        var buttons = root.GetVisualDescendants()
            .OfType<Button>()
            .Where(button => button.Classes.Contains("confirmChoice"))
            .ToArray();
        if (buttons.Length == 0)
        {
            return;
        }

        // The first button already marked emphasized starts selected; for example, with three
        // buttons and none marked, the third one does.
        var emphasized = buttons.FirstOrDefault(button => button.Classes.Contains("emphasized")) ?? buttons[^1];
        Attach(emphasized, buttons);
    }

    public static void Attach(Button? initial, params Button?[] choices)
    {
        var list = choices.Where(button => button != null).Cast<Button>().ToArray();
        if (list.Length == 0)
        {
            return;
        }

        var current = initial ?? list[^1];
        Button? currentButton = null;

        void SelectButton(Button button)
        {
            // Skips the repaint when the pointer keeps moving over the button that is already
            // selected.
            if (ReferenceEquals(currentButton, button))
            {
                return;
            }

            currentButton = button;
            foreach (var item in list)
            {
                Paint(item, ReferenceEquals(item, button));
            }
        }

        SelectButton(current);

        foreach (var button in list)
        {
            // Add returns false for a button that was already handled, so its earlier handler
            // stays and no new one is added.
            if (Attached.Add(button))
            {
                button.PointerMoved += (_, _) => SelectButton(button);
            }
        }
    }

    public static void Paint(Button? button, bool emphasized)
    {
        if (button == null)
        {
            return;
        }

        if (emphasized)
        {
            button.Classes.Add("emphasized");
        }
        else
        {
            button.Classes.Remove("emphasized");
        }

        // Applying the template first lets the borders and content presenter be found among the
        // visual descendants.
        button.ApplyTemplate();
        var backgroundBrush = button.FindResource(emphasized ? "MainColorBrush" : "BackgroundDefaultButtonColorBrush") as IBrush;
        var foreground = emphasized
            ? Brushes.White
            : button.FindResource("TextSecondColorBrush") as IBrush ?? Brushes.Gray;

        foreach (var border in button.GetVisualDescendants().OfType<Border>())
        {
            // If the resource is missing, the Root background is left as it was; the Foot accent
            // shows only on the emphasized button.
            if (border.Name == "Root" && backgroundBrush != null)
            {
                border.Background = backgroundBrush;
            }
            else if (border.Name == "Foot")
            {
                border.Opacity = emphasized ? 1 : 0;
            }
        }

        var content = button.GetVisualDescendants().OfType<ContentPresenter>().FirstOrDefault();
        if (content != null)
        {
            content.Foreground = foreground;
        }
    }
}
