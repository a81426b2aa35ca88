/*
 * Looks up user-facing text by key, first through an optional host-supplied resolver, then through
 * a built-in table of English strings, and finally by returning the key itself. Get does not let
 * the resolver's failures escape: an exception, null or empty result from Resolve falls through to
 * the table. Several table values are templates with a {0} placeholder for a count or value, and
 * many come in singular and plural pairs, such as ItemLabel and ItemsLabel, between which the
 * caller chooses.
 */
using System;
using System.Collections.Generic;

namespace SollaTro.Core;

public static class Localization
{
    /// <summary>
    /// Process-wide hook, settable from anywhere, that every Get call consults first; while it is
    /// null, the null-conditional Invoke yields null and only the table is used.
    /// </summary>
    public static Func<string, string>? Resolve { get; set; }

    /// <summary>
    /// Always returns a non-null string when given a non-null key. With no resolver, "TimeAgo.Days"
    /// gives "{0} days ago", and an unknown key such as "Foo" comes back as "Foo". A null key
    /// throws, because TryGetValue runs outside the try block.
    /// </summary>
    public static string Get(string key)
    {
        try
        {
            // The resolver runs inside the try, so any exception it throws is swallowed and lookup
            // continues with the table.
            var resolved = Resolve?.Invoke(key);
            // An empty result counts as a miss, so a resolver cannot map a key to blank text.
            if (!string.IsNullOrEmpty(resolved))
            {
                return resolved;
            }
        }
        catch
        {
        }

        // Keys are matched with the dictionary's default ordinal, case-sensitive comparer, so
        // "point" does not find "Point".
        return Strings.TryGetValue(key, out var value) ? value : key;
    }

    /// <summary>
    /// Built once, when the class is first used, and never changed afterwards. Dotted keys group
    /// strings by screen area. The indexer-style initializer overwrites a repeated key rather than
    /// throwing, and two keys may share the same text.
    /// </summary>
    private static readonly Dictionary<string, string> Strings = new()
    {
        ["Point"] = "iRp",
        ["FolderFileTypeLabel"] = "Folder",
        ["ApplicationFileTypeLabel"] = "Application",
        ["ApplicationExtensionFileTypeLabel"] = "Application extension",
        ["CompressedFileTypeLabel"] = "Compressed (zipped) File",
        ["DiscImageFileTypeLabel"] = "Disc image File",
        ["IconFileTypeLabel"] = "Icon",
        ["ImageFileTypeLabel"] = "Image",
        ["PdfFileTypeLabel"] = "PDF File",
        ["TextFileTypeLabel"] = "Text Document",
        ["VideoFileTypeLabel"] = "Video File",
        ["UnknownFileTypeLabel"] = "File",
        ["ItemLabel"] = "{0} item",
        ["ItemsLabel"] = "{0} items",
        ["FileLabel"] = "{0} file",
        ["FilesLabel"] = "{0} files",
        ["FolderLabel"] = "{0} folder",
        ["FoldersLabel"] = "{0} folders",
        ["ItemSelectedLabel"] = "{0} item selected",
        ["ItemsSelectedLabel"] = "{0} items selected",
        ["PleaseEnterEmailLogin"] = "Please enter your email or username",
        ["PleaseEnterPasswordLogin"] = "Please enter your password",
        ["PleaseEnterUsername"] = "Please enter username",
        ["UsernameTooShort"] = "Username must be at least 3 characters",
        ["UsernameTooLong"] = "Username must not exceed 20 characters",
        ["UsernameInvalid"] = "Username can only contain letters and numbers",
        ["PleaseEnterEmail"] = "Please enter email",
        ["EmailInvalid"] = "Email is invalid",
        ["EmailTooLong"] = "Email must not exceed 50 characters",
        ["PleaseEnterPhone"] = "Please enter phone number",
        ["PhoneInvalid"] = "Phone number is invalid",
        ["PleaseEnterCountryCode"] = "Please select a country code",
        ["PleaseEnterPassword"] = "Please enter password",
        ["PleaseRetypePassword"] = "Please re-enter password",
        ["ValidationForgotPasswordEmailRequired"] = "Please enter your email",
        ["ValidationEmailInvalid"] = "Email is invalid",
        ["PleaseEnterFolderName"] = "Please enter folder name",
        ["FolderNameInvalidCharacters"] = "Name folder is not invalid characters",
        ["FolderNameTooLong"] = "Name folder is too long",
        ["TimeAgo.None"] = "None",
        ["TimeAgo.OneSecond"] = "one second ago",
        ["TimeAgo.Seconds"] = "{0} seconds ago",
        ["TimeAgo.OneMinute"] = "a minute ago",
        ["TimeAgo.Minutes"] = "{0} minutes ago",
        ["TimeAgo.OneHour"] = "an hour ago",
        ["TimeAgo.Hours"] = "{0} hours ago",
        ["TimeAgo.Yesterday"] = "yesterday",
        ["TimeAgo.Days"] = "{0} days ago",
        ["TimeAgo.OneMonth"] = "1 month ago",
        ["TimeAgo.Months"] = "{0} months ago",
        ["TimeAgo.OneYear"] = "1 year ago",
        ["TimeAgo.Years"] = "{0} years ago",
        ["ExtraService.History.StatusUnknown"] = "...",
        ["Recharge.History.StatusPaySuccess"] = "Pay Success",
        ["Recharge.History.StatusCanceled"] = "Canceled",
        ["Recharge.History.StatusIncomplete"] = "Incomplete",
        ["Recharge.History.StatusPayFailed"] = "Pay Failed",
        ["Machine.Menu.ChangePackage"] = "Change package",
        ["Machine.Menu.Clone"] = "Clone",
        ["Machine.Menu.Deactivate"] = "Deactivate",
        ["Machine.Menu.RentalPlan"] = "Rental plan",
        ["Machine.Menu.Remove"] = "Remove",
        ["Machine.Menu.Renewal"] = "Renewal",
        ["Machine.Menu.Snapshot"] = "Snapshot",
        ["Machine.Menu.Settings"] = "Settings",
        ["Machine.Menu.OpenPort"] = "Open port",
        ["Machine.Menu.Reset"] = "Reset",
        ["Machine.Menu.DownloadRdp"] = "Download RDP",
        ["Machine.Menu.SoftwareLicense"] = "Software license",
        ["Machine.Menu.Unknown"] = "...",
        ["TransferData.Menu.Open"] = "Open",
        ["TransferData.Menu.Download"] = "Download",
        ["TransferData.Menu.Request"] = "Request",
        ["TransferData.Menu.MoveTo"] = "Move to image...",
        ["TransferData.Menu.Cut"] = "Cut",
        ["TransferData.Menu.Copy"] = "Copy",
        ["TransferData.Menu.Paste"] = "Paste",
        ["TransferData.Menu.Delete"] = "Delete",
        ["TransferData.Menu.Rename"] = "Rename",
        ["TransferData.Menu.Properties"] = "Properties",
        ["TransferData.Menu.Unknown"] = "...",
        ["Machine.Detail.None"] = "None",
        ["Machine.Scheduler.ShutdownTooltipFormat"] = "Scheduler shutdown machine: {0}",
        ["Machine.Scheduler.Unknown"] = "Unknown"
    };
}
