/*
 * Holds one breadcrumb segment's name and path plus its layout width and visibility. Only Width
 * and IsVisible raise change notifications through ObservableObject, so Name and Path should be
 * set before binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.Core.Dto.Content;

public class BreadcrumbItemDto : ObservableObject
{
    public string Name { get; set; }
    public string Path { get; set; }
    private double _width;
    public double Width
    {
        get => _width;
        set
        {
            _width = value;
            OnPropertyChanged(nameof(Width));
        }
    }

    private bool _visibility;

    public bool IsVisible
    {
        get => _visibility;
        set
        {
            _visibility = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }
}
