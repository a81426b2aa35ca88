/*
 * Two kinds of service history that can be shown: requests and reports.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.ExtraService;

public enum ServiceHistoryKind
{
    Requests,
    Reports,
}
