/*
 * Holds one context-menu entry's name, icon, enabled flag and separator flag. Each setter stores
 * the value and raises a change notification for that property, even when the value is unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.Core.Dto.Content;

public class BaseContextMenuDto : ObservableObject
{
    private string _name;
    private bool _isSeparator;
    private bool _isEnabled;
    private string _icon;

    public string Name { get=>_name;set { _name = value; OnPropertyChanged(nameof(Name)); } }
    public bool IsSeparator { get => _isSeparator; set { _isSeparator = value; OnPropertyChanged(nameof(IsSeparator)); } }
    public bool IsEnabled { get => _isEnabled; set { _isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); } }

    public string Icon { get=>_icon;set { _icon = value; OnPropertyChanged(nameof(Icon)); } }
}
