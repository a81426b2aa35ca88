/*
 * Observable base for toolbar items holding a description and an enabled flag. Neither setter
 * compares values, so every assignment raises PropertyChanged, even when nothing changed.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.Core.Dto.Content.ToolBar
{
    public class BaseToolItemDto : ObservableObject
    {
        private string _desciption;
        private bool _isEnabled;

        public string Desciption
        {
            get => _desciption;
            set
            {
                _desciption = value;
                OnPropertyChanged(nameof(Desciption));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
    }
}
