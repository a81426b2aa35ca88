using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels;

namespace SollaTro.App.Views.Starter
{
    public partial class StarterContainerView : UserControl
    {

        public StarterContainerView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }


        private void Background_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Presses that are already handled or land inside a ComboBox, TextBox or Button must
            // not start a window drag, or those controls would lose their click.
            if (e.Handled || IsFormControl(e.Source))
                return;

            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                var window = TopLevel.GetTopLevel(this) as Window;
                window?.BeginMoveDrag(e);
            }
        }

        private static bool IsFormControl(object? source)
        {
            // Walks up from the element that was hit, so an image inside a button still counts as
            // the button.
            for (var visual = source as Visual; visual != null; visual = visual.GetVisualParent())
            {
                if (visual is ComboBox or TextBox or Button)
                    return true;
            }

            return false;
        }

    }
}
