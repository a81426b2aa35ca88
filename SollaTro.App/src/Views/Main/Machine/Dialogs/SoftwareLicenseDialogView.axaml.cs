/*
 * Avalonia user control whose constructor loads its layout from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs {
    public partial class SoftwareLicenseDialogView : UserControl {
        public SoftwareLicenseDialogView() {
            // Controls declared in the XAML do not exist until this call runs.
            InitializeComponent();
        }

        private void InitializeComponent() {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
