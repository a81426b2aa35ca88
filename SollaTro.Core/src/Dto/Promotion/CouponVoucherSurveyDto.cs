/*
 * Models one survey question and checks that it has been answered. CouponVoucherSurveyDto builds
 * its Options collection from JsonOptions on first read. It subscribes to each option's change
 * events, including options added later. Checking an option or editing OtherText reruns Validate.
 * Validate records an error under Options in _errors and mirrors it in OptionsError, which a view
 * reads through INotifyDataErrorInfo or binds to directly. SurveyInfo is a separate holder for the
 * survey-wide title and description.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SollaTro.Core.Dto.Promotion
{
    public class SurveyInfo
    {
        /// <summary>
        /// Title chung cho tất cả survey items, nhưng chỉ có ở row đầu tiên
        /// </summary>
        [JsonProperty("SurveyTitle")]
        public string SurveyTitle { get; set; }

        /// <summary>
        /// Description mô tả cho tất cả survey items, nhưng chỉ có ở row đầu tiên
        /// </summary>
        [JsonProperty("SurveyDescription")]
        public string SurveyDescription { get; set; }
    }

    /// <summary>
    /// A question row that raises change notifications and reports data errors, so a view can flag
    /// an unanswered question.
    /// </summary>
    public class CouponVoucherSurveyDto : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        public long Id { get; set; }
        public int RefId { get; set; }
        public int DisplayNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public short OtherMinLine { get; set; }
        /// <summary>
        /// TypeOfQuestion: - 0 (Multichoice) - 1 (Rating) - 2 (Choose one) - 3 (Feedback) - 4 (Free text)
        /// </summary>
        public short TypeOfQuestion { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// JSON array of option objects; it is read only on the first access to Options, so
        /// changing this string afterwards does not rebuild the collection.
        /// </summary>
        public string JsonOptions { get; set; }

        /// <summary>
        /// Stays null until Options is first read.
        /// </summary>
        private ObservableCollection<CouponVoucherSurveyOptionDto> _options;

        public ObservableCollection<CouponVoucherSurveyOptionDto> Options
        {
            get
            {
                if (_options == null)
                {
                    // Null or empty JSON gives an empty collection rather than null, so the Any()
                    // checks below can always run on it.
                    _options = string.IsNullOrEmpty(JsonOptions)
                        ? new ObservableCollection<CouponVoucherSurveyOptionDto>()
                        : new ObservableCollection<CouponVoucherSurveyOptionDto>(
                            JsonConvert.DeserializeObject<List<CouponVoucherSurveyOptionDto>>(JsonOptions));

                    // 🔑 Hook event
                    foreach (CouponVoucherSurveyOptionDto opt in _options)
                        opt.PropertyChanged += Option_PropertyChanged;

                    // Options added after construction get the same handler, so checking them also
                    // triggers revalidation.
                    _options.CollectionChanged += (s, e) =>
                    {
                        if (e.NewItems != null)
                            foreach (CouponVoucherSurveyOptionDto item in e.NewItems)
                                item.PropertyChanged += Option_PropertyChanged;
                    };
                }

                return _options;
            }
        }

        /// <summary>
        /// Each of these three reads Options, and may build it. A question with options gets a
        /// 35-high single-line other box with its label shown. A question without options, such as
        /// free text, gets a 70-high box that accepts Return.
        /// </summary>
        public bool ShowOtherLabel => Options.Any();

        public bool AcceptsReturn => !Options.Any();

        public double TextBoxHeight => Options.Any() ? 35 : 70;

        #region -- Other text --

        private string _otherText;

        [JsonIgnore]
        public string OtherText
        {
            get => _otherText;
            set
            {
                // Assigning the same value returns early, so it neither notifies nor revalidates.
                if (_otherText == value)
                    return;
                _otherText = value;
                OnPropertyChanged(nameof(OtherText));
                // Typed text can satisfy the answered rule on its own, so validation runs after
                // every change.
                Validate();
            }
        }
        #endregion

        #region -- INotifyPropertyChanged --

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Only IsChecked changes revalidate; other option property changes are ignored.
        /// </summary>
        private void Option_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CouponVoucherSurveyOptionDto.IsChecked))
                Validate();
        }

        #endregion

        #region -- INotifyDataErrorInfo --

        /// <summary>
        /// Maps each property name to its messages. HasErrors is true exactly when some property
        /// has an entry.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new();

        [JsonIgnore]
        private string _optionsError;

        /// <summary>
        /// One message string for direct binding, kept in step with the Options entry in _errors.
        /// Its setter also raises HasErrors because Validate changes both together.
        /// </summary>
        [JsonIgnore]
        public string OptionsError
        {
            get => _optionsError;
            set
            {
                if (_optionsError != value)
                {
                    _optionsError = value;
                    OnPropertyChanged(nameof(OptionsError));
                    OnPropertyChanged(nameof(HasErrors));
                }
            }
        }

        /// <summary>
        /// A question counts as answered when at least one option is checked or OtherText is
        /// non-empty. Example: nothing checked and OtherText empty gives an error under Options and
        /// sets OptionsError. Checking one option then clears both and sets OptionsError to null.
        /// </summary>
        public void Validate()
        {
            // Clearing first gives each run a fresh start; without it, AddError would append the
            // same message again on every failing run.
            ClearErrors(nameof(Options));
            ClearErrors(nameof(OtherText));

            bool isCheck = Options.Any(x => x.IsChecked);

            if (!isCheck && string.IsNullOrEmpty(OtherText))
            {
                AddError(nameof(Options), "You must not leave this field blank.");
                OptionsError = "You must not leave this field blank.";
                return;
            }

            OptionsError = null;
        }

        public bool HasErrors => _errors.Any();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// A null or empty name, or a name with no entry, returns null. Otherwise the stored list
        /// itself is returned.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_errors.ContainsKey(propertyName))
                return null;
            return _errors[propertyName];
        }

        private void AddError(string prop, string error)
        {
            if (!_errors.ContainsKey(prop))
                _errors[prop] = new List<string>();

            _errors[prop].Add(error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(prop));
        }

        private void ClearErrors(string prop)
        {
            // ErrorsChanged fires only when an entry was actually removed; clearing a missing key
            // raises nothing.
            if (_errors.Remove(prop))
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(prop));
        }

        #endregion
    }
}
