/*
 * Publishes the current view model through property-change notification, alongside navigation
 * calls toward the starter and main views.
 */
using System.ComponentModel;
using SollaTro.App.ViewModels;

namespace SollaTro.App.Services.Navigation;

public interface INavigationService : INotifyPropertyChanged
{
    ViewModelBase CurrentViewModel { get; }

    void NavigateToStarter();

    void NavigateToMain();
}
