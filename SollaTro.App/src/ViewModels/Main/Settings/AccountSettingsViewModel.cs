/*
 * Drives the account settings tab: loads the signed-in user's profile through the user manager,
 * lets the user edit a copy of its fields and pick a new avatar, and saves the edits back. Loads
 * are started by tab activation or EnsureDisplayedAsync and coalesced so only one runs at a time,
 * and a result is dropped if the session changed meanwhile. Editing copies Profile into the
 * editable properties, and a picked avatar is held as a data URI until the save. A successful save
 * reloads the profile and broadcasts a change message, while ClearForSignOut resets all displayed
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services;
using SollaTro.App.Services.FilePicker;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.User;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.User;
using SollaTro.Core.Helper;
using Newtonsoft.Json;

namespace SollaTro.App.ViewModels.Main.Settings
{
    public sealed partial class AccountSettingsViewModel : ViewModelBase, ITabLifecycle
    {
        private readonly IUserManager _userManager;
        private readonly ISessionService _session;
        private readonly IFilePickerService _filePicker;
        /// <summary>
        /// Guards _loadTask so concurrent LoadAsync calls agree on which load is in flight.
        /// </summary>
        private readonly object _loadGate = new object();
        /// <summary>
        /// Data URI of an avatar picked during the current edit; null means none was picked, and it
        /// is cleared whenever editing starts or is cancelled.
        /// </summary>
        private string? _pendingAvatarBase64;
        private Task? _loadTask;

        [ObservableProperty] private UserInformationDto? _profile;
        [ObservableProperty] private bool _isEditMode;
        [ObservableProperty] private string _fullName = string.Empty;
        [ObservableProperty] private string _phone = string.Empty;
        [ObservableProperty] private UserGender _gender = UserGender.Male;
        [ObservableProperty] private Bitmap? _avatarPreview;
        [ObservableProperty] private DateTimeOffset? _birthday;

        /// <summary>The signed-in account's id, refreshed with each loaded profile.</summary>
        public string? AccountId => _session.UserId;

        partial void OnProfileChanged(UserInformationDto? value) => OnPropertyChanged(nameof(AccountId));

        public bool IsMale
        {
            get => Gender == UserGender.Male;
            // Setters act only on true, so a radio button being unchecked leaves Gender alone and
            // only the newly checked one selects a value.
            set { if (value) Gender = UserGender.Male; }
        }

        public bool IsFemale
        {
            get => Gender == UserGender.Female;
            set { if (value) Gender = UserGender.Female; }
        }

        public bool IsOther
        {
            get => Gender == UserGender.Other;
            set { if (value) Gender = UserGender.Other; }
        }

        /// <summary>
        /// Each flag is derived from Gender, so all three are raised together to keep the radio
        /// buttons in step.
        /// </summary>
        partial void OnGenderChanged(UserGender value)
        {
            OnPropertyChanged(nameof(IsMale));
            OnPropertyChanged(nameof(IsFemale));
            OnPropertyChanged(nameof(IsOther));
        }

        /// <summary>
        /// Restores the same defaults the fields start with, so a later account sees none of the
        /// previous user's data or pending avatar.
        /// </summary>
        public void ClearForSignOut()
        {
            Profile = null;
            AvatarPreview = null;
            FullName = string.Empty;
            Phone = string.Empty;
            Birthday = null;
            Gender = UserGender.Male;
            IsEditMode = false;
            _pendingAvatarBase64 = null;
        }

        public AccountSettingsViewModel(IUserManager userManager,
            ISessionService session,
            IFilePickerService filePicker)
        {
            _userManager = userManager;
            _session = session;
            _filePicker = filePicker;
        }

        public void OnTabActivated()
        {
            // The task is discarded; overlapping activations share the running load through
            // LoadAsync.
            _ = LoadAsync();
        }

        public Task EnsureDisplayedAsync()
        {
            // Loads only when nothing is shown yet; a failed or empty load leaves Profile null, so
            // the next call tries again.
            return Profile is not null ? Task.CompletedTask : LoadAsync();
        }

        public void OnTabDeactivated()
        {
            // No per-tab cleanup required.
        }

        public Task LoadAsync()
        {
            // If a load is still running, callers get that same task instead of starting a second
            // request; a finished one is replaced by a fresh load.
            lock (_loadGate)
            {
                if (_loadTask is not null && !_loadTask.IsCompleted)
                {
                    return _loadTask;
                }

                _loadTask = LoadCoreAsync();
                return _loadTask;
            }
        }

        private async Task LoadCoreAsync()
        {
            // Captured before the request so a sign-out or new sign-in during the call can be
            // detected once it returns.
            var generation = _session.Generation;
            try
            {
                IsBusy = true;
                var request = new UserInformationRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build()
                };
                // The manager call is synchronous, so it runs on the thread pool to keep the UI
                // responsive.
                var executionResult = await Task.Run(() => _userManager.HandleUserInformation(request));
                // A stale result is discarded so it cannot overwrite state belonging to a newer
                // session.
                if (!_session.IsCurrent(generation))
                {
                    return;
                }

                // A null payload or a missing Data clears Profile and the avatar preview rather
                // than keeping the old values.
                var json = ExtractApiJson(executionResult);
                var profileEntity = json is null
                    ? null
                    : JsonConvert.DeserializeObject<UserInformationResponse>(json)?.Data;
                Profile = profileEntity is null ? null : UserInformationDto.Map(profileEntity);
                RefreshAvatarPreview(Profile?.ProfileImage);
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private void EditProfile()
        {
            // The same command toggles: a second press cancels editing, drops any picked avatar
            // and restores the preview from the stored profile.
            if (IsEditMode)
            {
                IsEditMode = false;
                _pendingAvatarBase64 = null;
                RefreshAvatarPreview(Profile?.ProfileImage);
                return;
            }

            if (Profile is null)
            {
                return;
            }

            // Editable fields are copies, so Profile stays unchanged until a save reloads it; a
            // missing gender falls back to Male.
            FullName = Profile.FullName ?? string.Empty;
            Phone = Profile.Phone ?? string.Empty;
            Birthday = Profile.Birthday.HasValue ? new DateTimeOffset(Profile.Birthday.Value) : null;
            Gender = Profile.Gender ?? UserGender.Male;
            _pendingAvatarBase64 = null;
            IsEditMode = true;
        }

        [RelayCommand]
        private static void SignOut()
        {
            // Sign-out itself is left to recipients of this message.
            WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage(CloseApplication: false));
        }

        [RelayCommand]
        private async Task ChangeAvatar()
        {
            // Only the first picked file is used; a cancelled dialog yields none and nothing
            // changes.
            var selectedFile = (await _filePicker.OpenFilesAsync()).FirstOrDefault();
            if (selectedFile is null)
            {
                return;
            }

            // The check ignores case, so for example "Photo.JPG" becomes "jpg" and passes.
            var extension = Path.GetExtension(selectedFile).TrimStart('.').ToLowerInvariant();
            if (extension is not ("jpg" or "jpeg" or "png"))
            {
                Notify(LocalizationService.Instance["Settings.Account.InvalidAvatarFormat"], NotificationLevel.Error);
                return;
            }

            var bytes = await File.ReadAllBytesAsync(selectedFile);
            var mimeType = extension == "png" ? "image/png" : "image/jpeg";
            // Kept as a data URI such as data:image/png;base64,… for the save request, and
            // previewed at once from the same bytes.
            _pendingAvatarBase64 = $"data:{mimeType};base64,{Convert.ToBase64String(bytes)}";
            RefreshAvatarPreview(bytes);
        }

        [RelayCommand]
        private async Task SaveSettings()
        {
            try
            {
                IsBusy = true;
                // Birthday is sent as Unix milliseconds of its date with the time part dropped, or
                // null when unset; ProfilePhoto stays null unless an avatar was picked in this
                // edit.
                var request = new ProfileSettingsModifyRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    FullName = FullName,
                    Phone = Phone,
                    Birthday = Birthday.HasValue ? new DateTimeOffset(Birthday.Value.Date).ToUnixTimeMilliseconds() : null,
                    Gender = Gender,
                    ProfilePhoto = _pendingAvatarBase64
                };

                var executionResult = await Task.Run(() => _userManager.ProfileSettingsModify(request));
                // A non-null payload is the only success signal; on failure the form stays in edit
                // mode with the user's input kept.
                var success = ExtractApiJson(executionResult) is not null;

                Notify(success ? "Profile updated." : "Could not update profile.",
                    success ? NotificationLevel.Info : NotificationLevel.Warning);
                if (success)
                {
                    IsEditMode = false;
                    // The reload runs before the message is sent, so Profile holds the saved
                    // values by the time other views are told the profile changed.
                    await LoadAsync();
                    WeakReferenceMessenger.Default.Send(new UserProfileChangedMessage());
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void RefreshAvatarPreview(byte[]? imageBytes)
        {
            // Null or empty image data clears the preview instead of attempting to decode it.
            if (imageBytes is null || imageBytes.Length == 0)
            {
                AvatarPreview = null;
                return;
            }

            using var stream = new MemoryStream(imageBytes);
            AvatarPreview = new Bitmap(stream);
        }
    }
}
