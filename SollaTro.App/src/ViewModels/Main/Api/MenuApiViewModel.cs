/*
 * Backs the API platform tab: it loads the user's API token, enabled state and address
 * restrictions, and sends changes back through the developer manager. Each server call runs the
 * blocking manager method on the thread pool, cleans the returned JSON with SanitizeApiJson,
 * deserializes it, and on success replaces the shown token or restriction list with what the
 * server sent back. Token loads and toggles record the session generation before the call and drop
 * the result if the session changed in the meantime. The enable switch sends server updates
 * through OnEnableApiChanged, while SetEnableApiSilently sets it with no round trip.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Developer;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Objects.Developer;

namespace SollaTro.App.ViewModels.Main.Api;

/// <summary>《API 平台》选项卡 ViewModel（<c>MenuApiViewModel.cs</c>）。
///
/// 三段式业务：标题 → API 令牌（含启用/续期）→ 地址限制（域名或 IP）。
/// 读取 = <see cref="OnTabActivated"/>；写入 = 各命令回调。访问令牌随请求发送。
/// </summary>
public sealed partial class MenuApiViewModel : ViewModelBase, ITabLifecycle
{
    private const string DocumentLinkApi = "https://docs.apihub.example/system-features/platform-apis/";

    private const string DocumentLinkMoreApi = "https://api-m.apihub.example/index.html";
    private const string DocumentLinkGetIp = "https://www.whatismyip.com/";

    /// <summary>
    /// Shared by every instance and used only for the public IP lookup, so repeated tab activations
    /// reuse one client.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    /// <summary>域名校验（可选子域 + 常见顶级域）。</summary>
    private static readonly Regex DomainRegex = new(
        @"^(?!-)[A-Za-z0-9-]+([\-\.]{1}[a-z0-9]+)*\.[A-Za-z]{2,6}$");

    /// <summary>
    /// The service provider is kept so that a fresh confirmation dialog view model can be resolved
    /// for each renew or remove prompt.
    /// </summary>
    private readonly IDeveloperManager _developerManager;
    private readonly ISessionService _session;
    private readonly IClipboardService _clipboard;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;
    private readonly ILocalizationService _loc;
    /// <summary>
    /// True only inside SetEnableApiSilently; while it is set, OnEnableApiChanged skips the server
    /// call.
    /// </summary>
    private bool _suppressToggle;

    public MenuApiViewModel(
        IDeveloperManager developerManager,
        ISessionService session,
        IClipboardService clipboard,
        IDialogService dialogs,
        IServiceProvider services,
        ILocalizationService loc)
    {
        _developerManager = developerManager;
        _session = session;
        _clipboard = clipboard;
        _dialogs = dialogs;
        _services = services;
        _loc = loc;
    }

    // ---------------- 标题 ----------------
    public string ApiUrl { get; } = "https://api-m.apihub.example";

    /// <summary>API 令牌（仅启用时展示）。</summary>
    [ObservableProperty] private string _tokenApi = string.Empty;

    /// <summary>是否启用 API（切换即执行更新令牌操作）。</summary>
    [ObservableProperty] private bool _enableApi;

    // ---------------- 限制列表 ----------------
    public ObservableCollection<string> Restrictions { get; } = new();

    /// <summary>
    /// Empty means the public IP could not be resolved, and AddCurrentIp then does nothing.
    /// </summary>
    [ObservableProperty] private string _currentIp = string.Empty;

    /// <summary>输入域名或 IP（随输入实时校验）。</summary>
    [ObservableProperty] private string _inputRestriction = string.Empty;

    /// <summary>
    /// Set only by OnInputRestrictionChanged, and it doubles as the CanExecute of
    /// AddRestrictionCommand; the attribute re-queries the command whenever this value flips.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddRestrictionCommand))]
    private bool _addRecordEnabled;

    /// <summary>输入校验提示（如「域名、IP 无效」「IP 地址已添加到限制列表」）。</summary>
    [ObservableProperty] private string _warningText = string.Empty;

    // ---------------- 生命周期 ----------------
    public void OnTabActivated()
    {
        // Both loads are started without awaiting, so they run side by side; each one catches its
        // own exceptions, so nothing escapes the discarded tasks.
        _ = LoadTokenInfoAsync();
        _ = LoadCurrentIpAsync();
    }

    /// <summary>
    /// 注销会话时清理：清空 <see cref="TokenApi"/> / <see cref="CurrentIp"/> / 限制列表，
    /// 避免把上个用户的 API 令牌渲染到新会话里。
    /// </summary>
    public void ClearForSignOut()
    {
        // The silent setter is used here so that turning the switch off on sign-out does not send
        // a disable request for the departing user.
        SetEnableApiSilently(false);
        TokenApi = string.Empty;
        Restrictions.Clear();
        CurrentIp = string.Empty;
        InputRestriction = string.Empty;
    }

    /// <summary>离开时无需持久化任何状态。</summary>
    public void OnTabDeactivated() { }

    // ---------------- 数据加载 ----------------
    private async Task LoadTokenInfoAsync()
    {
        // The generation is captured before the await so that a reply that arrives after a
        // sign-out or account switch can be recognised and ignored.
        long generation = _session.Generation;
        try
        {
            GetDeveloperApiInfomationsTokenRequest request = new()
            {
                AccessToken = _session.AccessToken ?? string.Empty,
            };
            string? response = ViewModelBase.ExtractApiJson(await Task.Run(() => _developerManager.GetDeveloperApiInfomations(request)));
            if (!_session.IsCurrent(generation))
            {
                return; // 会话已切走，丢弃
            }

            UserApiTokenEntity? data = response is null
                ? null
                : ViewModelBase.TryDeserialize<DeveloperObject>(SanitizeApiJson(response))?.Data;

            // When the response is null or has no Data, the current values stay as they are and no
            // error is shown; only an exception produces the load error notification.
            if (data is not null)
            {
                // The switch is set silently because this value comes from the server; setting it
                // normally would echo it straight back as an enable or disable request.
                SetEnableApiSilently(data.Enabled);
                TokenApi = data.ApiToken ?? string.Empty;
                // The list is rebuilt from the server copy rather than merged, so entries removed
                // elsewhere disappear too.
                Restrictions.Clear();
                // Restrictions 可能为 null（无地址限制）。
                foreach (string r in data.Restrictions ?? new System.Collections.Generic.List<string>())
                {
                    Restrictions.Add(r);
                }
            }
        }
        catch (Exception)
        {
            ViewModelBase.Notify(_loc["Api.LoadSettingsError"], NotificationLevel.Error);
        }
    }

    private async Task LoadCurrentIpAsync()
    {
        try
        {
            // ResolvePublicIpAsync returns an empty string when no endpoint answers, which also
            // leaves the one-click add unavailable.
            CurrentIp = await ResolvePublicIpAsync();
        }
        catch (Exception)
        {
            CurrentIp = string.Empty; // 不可达，不提供一键添加
        }
    }

    // ---------------- 命令：续期 ----------------
    [RelayCommand]
    private async Task RenewToken()
    {
        ConfirmDialogViewModel dialog = _services.GetRequiredService<ConfirmDialogViewModel>();
        dialog.Initialize(_loc["Api.RenewTitle"], _loc["Api.RenewMessage"]);
        if (await _dialogs.ShowAsync<bool>(dialog))
        {
            // Renew always asks to enable and never reverts the switch, because the user did not
            // change the switch here.
            await RefreshTokenApiAsync(enable: true, revertToggleOnFailure: false);
        }
    }

    /// <summary>
    /// Serves both the switch (enable = new switch value, revert on failure) and renew (enable =
    /// true, no revert); a successful reply sets both the switch and the token from the server.
    /// </summary>
    private async Task RefreshTokenApiAsync(bool enable, bool revertToggleOnFailure)
    {
        long generation = _session.Generation;
        try
        {
            EnableApiTokenRequest request = new()
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                IsEnable = enable,
            };
            string? response = ViewModelBase.ExtractApiJson(await Task.Run(() => _developerManager.EnableDeveloperApi(request)));
            if (!_session.IsCurrent(generation))
            {
                return; // 会话已切走，丢弃
            }
            UserApiTokenEntity? data = response is null
                ? null
                : ViewModelBase.TryDeserialize<DeveloperObject>(SanitizeApiJson(response))?.Data;

            if (data is not null)
            {
                SetEnableApiSilently(data.Enabled);
                TokenApi = data.ApiToken ?? string.Empty;
                return;
            }

            // Example: the user turns the switch on, so enable is true; the reply has no data, so
            // the switch is set back to false silently and the error is shown.
            if (revertToggleOnFailure)
            {
                SetEnableApiSilently(!enable);
            }
            ViewModelBase.Notify(_loc["Api.RenewTokenError"], NotificationLevel.Error);
        }
        catch (Exception)
        {
            // An exception that arrives after the session changed is dropped without a message, so
            // it does not reach the new user.
            if (!_session.IsCurrent(generation))
            {
                return; // 会话已切走，丢弃
            }
            if (revertToggleOnFailure)
            {
                SetEnableApiSilently(!enable);
            }
            ViewModelBase.Notify(_loc["Api.RenewTokenError"], NotificationLevel.Error);
        }
    }

    /// <summary>
    /// Called by the generated EnableApi setter only when the value actually changes, so setting
    /// the same value again sends no request.
    /// </summary>
    partial void OnEnableApiChanged(bool value)
    {
        if (!_suppressToggle)
        {
            _ = RefreshTokenApiAsync(value, revertToggleOnFailure: true);
        }
    }

    private void SetEnableApiSilently(bool enabled)
    {
        // The flag is reset right after the assignment because the generated change callback runs
        // synchronously inside the setter.
        _suppressToggle = true; // 加载/程序回写不触发更新，避免死循环
        EnableApi = enabled;
        _suppressToggle = false;
    }

    // ---------------- 命令：增删限制 ----------------
    [RelayCommand(CanExecute = nameof(AddRecordEnabled))]
    private Task AddRestriction() => AddRestrictionCoreAsync(InputRestriction);

    /// <summary>「添加当前公网 IP 到限制」。CurrentIp 为空或已在列表中时不执行。</summary>
    [RelayCommand]
    private Task AddCurrentIp()
    {
        // The duplicate check ignores case, as the input validation does, so an address that is
        // already listed is not sent a second time.
        if (string.IsNullOrEmpty(CurrentIp)
            || Restrictions.Any(r => string.Equals(r, CurrentIp, StringComparison.OrdinalIgnoreCase)))
        {
            return Task.CompletedTask;
        }

        // CurrentIp bypasses OnInputRestrictionChanged; it was already checked as IPv4 when it was
        // resolved.
        return AddRestrictionCoreAsync(CurrentIp);
    }

    /// <summary>
    /// Shared by the manual add and the current-IP add; on success the whole list is replaced by
    /// the server's list instead of appending the one address.
    /// </summary>
    private async Task AddRestrictionCoreAsync(string address)
    {
        try
        {
            AddRemoveRestrictionsTokenRequest request = new()
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DomainOrIp = address,
            };
            string? response = ViewModelBase.ExtractApiJson(await Task.Run(() => _developerManager.AddDomainsIPAddressRestrictions(request)));
            UserApiTokenEntity? data = response is null
                ? null
                : ViewModelBase.TryDeserialize<DeveloperObject>(SanitizeApiJson(response))?.Data;

            if (data is not null)
            {
                Restrictions.Clear();
                foreach (string r in data.Restrictions ?? new System.Collections.Generic.List<string>())
                {
                    Restrictions.Add(r);
                }
                // Clearing the input runs OnInputRestrictionChanged, which clears the warning and
                // disables the add command until new text is typed.
                InputRestriction = string.Empty;
            }
            else
            {
                ViewModelBase.Notify(_loc["Api.AddRestrictionError"], NotificationLevel.Error);
            }
        }
        catch (Exception)
        {
            ViewModelBase.Notify(_loc["Api.AddRestrictionError"], NotificationLevel.Error);
        }
    }

    [RelayCommand]
    private async Task RemoveRestriction(string? address)
    {
        ConfirmDialogViewModel dialog = _services.GetRequiredService<ConfirmDialogViewModel>();
        // The address is passed in by the caller and shown in the confirmation text; nothing is
        // sent to the server unless the user confirms.
        dialog.Initialize(_loc["Api.RemoveTitle"], string.Format(_loc["Api.RemoveMessageFormat"], address));
        if (!await _dialogs.ShowAsync<bool>(dialog))
        {
            return;
        }

        try
        {
            AddRemoveRestrictionsTokenRequest request = new()
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DomainOrIp = address,
            };
            string? response = ViewModelBase.ExtractApiJson(await Task.Run(() => _developerManager.RemoveDomainsIPAddressRestrictions(request)));
            UserApiTokenEntity? data = response is null
                ? null
                : ViewModelBase.TryDeserialize<DeveloperObject>(SanitizeApiJson(response))?.Data;

            if (data is not null)
            {
                // As with adding, the server's list after removal replaces the local one, so the
                // entry that goes away is whatever the server no longer holds.
                Restrictions.Clear();
                foreach (string r in data.Restrictions ?? new System.Collections.Generic.List<string>())
                {
                    Restrictions.Add(r);
                }
            }
            else
            {
                ViewModelBase.Notify(_loc["Api.RemoveRestrictionError"], NotificationLevel.Error);
            }
        }
        catch (Exception)
        {
            ViewModelBase.Notify(_loc["Api.RemoveRestrictionError"], NotificationLevel.Error);
        }
    }

    [RelayCommand]
    private async Task Copy(string? token)
    {
        // A null or empty token, for example while no token has been loaded, is ignored with no
        // message.
        if (string.IsNullOrEmpty(token))
        {
            return;
        }

        try
        {
            await _clipboard.SetTextAsync(token);
            ViewModelBase.Notify(_loc["Api.CopiedNotify"], NotificationLevel.Info);
        }
        catch (Exception)
        {
            ViewModelBase.Notify(_loc["Api.CopyError"], NotificationLevel.Error);
        }
    }

    // ---------------- 命令：外部跳转 ----------------
    [RelayCommand]
    private static void OpenDocument() => ViewModelBase.OpenUrl(DocumentLinkApi);

    [RelayCommand]
    private static void OpenApiTest() => ViewModelBase.OpenUrl(DocumentLinkMoreApi);

    [RelayCommand]
    private static void OpenGetIp() => ViewModelBase.OpenUrl(DocumentLinkGetIp);

    // ---------------- 校验 ----------------
    partial void OnInputRestrictionChanged(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            AddRecordEnabled = false;
            WarningText = string.Empty;
            return;
        }

        if (!ValidateIPv4(value) && !ValidateDomain(value))
        {
            WarningText = _loc["Api.WarningInvalidAddress"];
            AddRecordEnabled = false;
            return;
        }

        // This duplicate check runs only after the format check passes, so a malformed value never
        // gets the duplicate warning.
        if (Restrictions.Any(a => string.Equals(a, value, StringComparison.OrdinalIgnoreCase)))
        {
            WarningText = _loc["Api.WarningDuplicateAddress"];
            AddRecordEnabled = false;
            return;
        }

        // Only an input that is well formed and not yet listed clears the warning and enables Add.
        WarningText = string.Empty;
        AddRecordEnabled = true;
    }

    // ---------------- 辅助 ----------------
    /// <summary>解析公网 IP（多镜像回退，带校验）。</summary>
    private static async Task<string> ResolvePublicIpAsync()
    {
        // PUBLIC_IP_URL points the lookup at a service of this machine (as APPDESKTOP_API does the API).
        string[] endpoints = Environment.GetEnvironmentVariable("PUBLIC_IP_URL") is { Length: > 0 } own
            ? [own]
            : [
                "https://icanhazip.com",
                "http://icanhazip.com",
                "https://api.ipify.org",
            ];

        // The endpoints are tried in order, and the first reply that is a valid IPv4 address wins;
        // a reply that is not IPv4, such as an IPv6 address, falls through to the next endpoint.
        foreach (string endpoint in endpoints)
        {
            try
            {
                // The reply is trimmed because these services can end their plain-text reply with
                // a newline, which would otherwise fail the IPv4 check.
                string raw = (await HttpClient.GetStringAsync(endpoint)).Trim();
                if (ValidateIPv4(raw))
                {
                    return raw;
                }
            }
            catch (Exception)
            {
                // 试下一个镜像
            }
        }

        return string.Empty;
    }

    private static bool ValidateIPv4(string ip)
    {
        string[] p = ip.Split('.');
        return p.Length == 4 && p.All(s => byte.TryParse(s, out _));
    }

    private static bool ValidateDomain(string domain)
        => DomainRegex.IsMatch(domain);

    /// <summary>剥去 API 返回 JSON 的多层转义引号。</summary>
    private static string SanitizeApiJson(string json)
        => json.Replace("\\\"", "\"").Replace("\"[", "[").Replace("]\"", "]");
}
