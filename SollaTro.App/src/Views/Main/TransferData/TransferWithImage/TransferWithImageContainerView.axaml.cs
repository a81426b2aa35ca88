/*
 * Builds the view, then ties the content grid's fifth row to the view model's IsTasksOpen flag
 * through a controller that is rebound on each data-context change.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;
using System;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage
{
    public partial class TransferWithImageContainerView : UserControl
    {
        private const double TaskPaneHeight = 180;

        private TaskPaneRowController _taskPaneRow;

        public TransferWithImageContainerView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BuildContent();

            var contentGrid = this.FindControl<Grid>("TransferWithImageContentGrid");
            if (contentGrid != null)
            {
                _taskPaneRow = new TaskPaneRowController(
                    contentGrid.RowDefinitions[4],
                    TaskPaneHeight,
                    nameof(TransferWithImageContainerViewModel.IsTasksOpen),
                    vm => vm is TransferWithImageContainerViewModel c && c.IsTasksOpen);
            }
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            // When the grid was not found, there is no controller, so binding is skipped.
            _taskPaneRow?.Bind(DataContext);
        }
    }
}
