using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Flurl.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SollaTro.App.Messaging;
using SollaTro.App.Services;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Common;
using SollaTro.Core.Helper.Request;

namespace SollaTro.App.ViewModels;

/// <summary>
/// Base of every page and dialog view model: the busy flag, toasts, alert dialogs and the reply
/// helpers the view models share.
/// </summary>
public abstract partial class ViewModelBase : ObservableObject
{
    [ObservableProperty]
    private bool _isBusy;

    /// <summary>A click outside the dialog card closes the dialog.</summary>
    public virtual bool CanLightDismiss => false;

    /// <summary>The dialog fills the overlay with no card around it.</summary>
    public virtual bool IsFullBleed => false;

    public virtual Thickness DialogCardPadding => new(24);

    /// <summary>Shows a toast (the shell's notification list) with the given level.</summary>
    public static void Notify(string message, NotificationLevel level)
        => WeakReferenceMessenger.Default.Send(new NotificationMessage(message, level));

    /// <summary>
    /// The reply text of a manager call: the V1 JSON on success, the body of an HTTP error reply,
    /// or null when the server could not be reached.
    /// </summary>
    public static string? ExtractApiJson(ExecutionResult? result)
    {
        if (result is null)
            return null;
        if (result.Result == ExecutionResult.Status.Success)
            return result.Data as string;
        if (result.Data is FlurlHttpException flurl)
        {
            try
            {
                return EncryptionHelper.DecryptResponseBody(flurl.GetResponseStringAsync().GetAwaiter().GetResult());
            }
            catch (Exception)
            {
                return null;
            }
        }

        return result.Data as string;
    }

    public static T? TryDeserialize<T>(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return default;
        try
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (JsonException)
        {
            return default;
        }
    }

    public static void OpenUrl(string url) => UrlLauncher.Open(url);

    /// <summary>Checks each field a form lists (ListObj) against its rules; the first error shows as a toast.</summary>
    protected static bool ValidateForm(SollaTro.Core.Dto.BaseDto form)
    {
        var error = (form.ListObj ?? []).Select(name => form[name]).ToList().FirstOrDefault(message => !string.IsNullOrEmpty(message));
        if (error is not null)
            Notify(error, NotificationLevel.Warning);
        return error is null;
    }

    /// <summary>Shows an alert dialog with the message and waits until the user closes it.</summary>
    protected async Task NotifyDialog(string message, DialogIcon icon)
    {
        var alert = App.Services.GetRequiredService<AlertDialogViewModel>();
        alert.Initialize(string.Empty, message, icon);
        await App.Services.GetRequiredService<IDialogService>().ShowAsync<bool>(alert);
    }
}
