/*
 * Constructs the service history view by building its whole visual tree in code through
 * InitializeLayout, without loading markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace SollaTro.App.Views.Main.ExtraService
{
    public partial class ServiceHistoryView : UserControl
    {
        public ServiceHistoryView()
        {
            InitializeLayout();
        }
    }
}
