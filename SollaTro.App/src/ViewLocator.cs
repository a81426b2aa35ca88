using Avalonia.Controls;
using Avalonia.Controls.Templates;
using SollaTro.App.ViewModels;

namespace SollaTro.App;

/// <summary>
/// Maps a view model to its view by name: SollaTro.App.ViewModels.X.FooViewModel is shown by
/// SollaTro.App.Views.X.FooView (a base class's view serves a subclass without one). App.axaml
/// declares it in Application.DataTemplates, so CurrentViewModel, CurrentDialog, CurrentPage and
/// the like are shown wherever a ContentControl holds them.
/// </summary>
public sealed class ViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        for (var type = param?.GetType(); type is not null && type != typeof(ViewModelBase); type = type.BaseType)
        {
            var name = type.FullName!.Replace("ViewModels", "Views").Replace("ViewModel", "View");
            if (type.Assembly.GetType(name) is { } view)
                return (Control)Activator.CreateInstance(view)!;
        }

        return new TextBlock { Text = "Not found: " + param?.GetType().FullName };
    }

    public bool Match(object? data) => data is ViewModelBase;
}
