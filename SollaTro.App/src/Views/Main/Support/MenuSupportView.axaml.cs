/*
 * Avalonia user control whose constructor builds its content from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Support
{
    public partial class MenuSupportView : UserControl
    {
        public MenuSupportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Markup-defined children exist only after this load runs.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
