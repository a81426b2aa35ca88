/*
 * Code-behind for an Avalonia user control that only loads its matching XAML markup when
 * constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.Views.Common;

namespace SollaTro.App.Views.Main.Creditback
{
    public partial class CreditbackListView : UserControl
    {
        public CreditbackListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills this control from its XAML; without this call the view would render empty.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
