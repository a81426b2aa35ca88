using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.TransferData.Dialogs
{
    /// <summary>
    /// View for the <see cref="ViewModels.Main.TransferData.Dialogs.UploadDialogViewModel"/>.
    /// </summary>
    public partial class UploadDialogView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadDialogView"/> class.
        /// </summary>
        public UploadDialogView()
        {
            // Loads the XAML content; without this call the dialog has no buttons, heading or
            // bindings.
            InitializeComponent();
        }

        private void InitializeComponent() { AvaloniaXamlLoader.Load(this); }
    }
}
