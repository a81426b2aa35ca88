/*
 * Lets the user pick existing files or one folder and returns their local paths. On Windows it
 * calls the shell open dialog directly through COM; on other systems it uses Avalonia's storage
 * provider. Both routes reach the main window of a classic desktop lifetime: without one, the
 * storage route returns an empty result and the Windows dialog opens with no owner. Picked paths
 * are checked against the file system afterwards, and a choice that no longer exists raises
 * PickedPathMissingException, while a cancellation stays an empty list or null. The Windows helper
 * also turns several COM and IO failures into that exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

namespace SollaTro.App.Services.FilePicker;

public sealed class FilePickerService : IFilePickerService
{
    /// <summary>
    /// Files and folders use the native Win32 COM dialog on Windows and
    /// <see cref="TopLevel.StorageProvider" /> everywhere else.
    /// </summary>
    public async Task<IReadOnlyList<string>> OpenFilesAsync()
    {
        // The Windows route is synchronous and blocks the calling thread until the modal dialog
        // closes, while other systems await the storage picker.
        var paths = OperatingSystem.IsWindows()
            ? Win32NativeFileDialog.OpenFiles(GetOwnerHwnd())
            : await OpenFilesFromStorageAsync();

        // Drop stale entries early so downstream copy/upload never runs against
        // a path that vanished between dialog close and use. Empty result is still
        // OpenFilesAsync's way to signal "cancelled", so only throw when there is
        // something to complain about.
        var existing = new List<string>(paths.Count);
        // Example: if a.txt and b.txt are picked and b.txt is deleted in the meantime, only a.txt
        // is returned, and nothing is thrown because one path survived.
        foreach(var path in paths)
        {
            if(File.Exists(path))
            {
                existing.Add(path);
            }
        }

        // Throws only when every picked path is gone, and the exception carries the first picked
        // path; for example, if x and y were picked and both are missing, x is reported.
        if(paths.Count > 0 && existing.Count == 0)
        {
            throw new PickedPathMissingException(paths[0]);
        }

        return existing;
    }

    public async Task<string?> OpenFolderAsync()
    {
        string? folder;
        if(OperatingSystem.IsWindows())
        {
            folder = Win32NativeFileDialog.OpenFolder(GetOwnerHwnd());
        }
        else
        {
            folder = await OpenFolderFromStorageAsync();
        }

        // A null folder means the picker was cancelled or the folder had no local path, and it
        // passes through; a non-null path that is no longer a directory throws instead.
        if(folder is not null && !Directory.Exists(folder))
        {
            throw new PickedPathMissingException(folder);
        }

        return folder;
    }

    private static async Task<IReadOnlyList<string>> OpenFilesFromStorageAsync()
    {
        var topLevel = GetTopLevel();
        // A missing top level or storage provider, for example when there is no desktop lifetime,
        // is reported like a cancellation: an empty list.
        if(topLevel?.StorageProvider is null)
        {
            return [];
        }

        var files = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = true,
        });

        // Storage items without a local file-system path are dropped silently, so the list can be
        // shorter than the selection.
        return files
            .Select(f => f.TryGetLocalPath())
            .Where(p => p is not null)
            .Select(p => p!)
            .ToList();
    }

    private static async Task<string?> OpenFolderFromStorageAsync()
    {
        var topLevel = GetTopLevel();
        if(topLevel?.StorageProvider is null)
        {
            return null;
        }

        var folders = await topLevel.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            AllowMultiple = false,
        });

        // Only the first folder is used; a folder without a local path yields null, which callers
        // see as a cancellation.
        return folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
    }

    private static nint GetOwnerHwnd()
    {
        var topLevel = GetTopLevel();
        // Falls back to 0 when there is no top level or platform handle, so the native dialog
        // opens without an owner window.
        return topLevel?.TryGetPlatformHandle()?.Handle ?? 0;
    }

    private static TopLevel? GetTopLevel()
    {
        return Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? TopLevel.GetTopLevel(desktop.MainWindow)
            : null;
    }
}

/// <summary>
/// A native picker returned a path that no longer exists on disk.
/// </summary>
public sealed class PickedPathMissingException : IOException
{
    /// <summary>
    /// Without a path, a fixed generic message is used; otherwise the path itself becomes the
    /// exception message.
    /// </summary>
    public PickedPathMissingException(string? path, Exception? inner = null)
        : base(path is null
                ? "The selected item no longer exists."
                : path, inner)
    {
        Path = path;
    }

    public string? Path { get; }

    /// <summary>Display name for status copy (file name only, never the full local path).</summary>
    public static string? DisplayName(string? path)
    {
        // Null or blank input gives null, so callers can fall back to generic text.
        if(string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        // Trailing separators are trimmed first because GetFileName returns an empty string for a
        // path that ends in a separator; for example, on Linux /home/u/logs/ becomes /home/u/logs,
        // which gives logs.
        var trimmed = path.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
        var name = System.IO.Path.GetFileName(trimmed);
        // An empty name becomes null; for example, / trims to an empty string.
        return !string.IsNullOrEmpty(name) ? name : null;
    }
}

/// <summary>
/// Whether the managed Avalonia dialogs are used; true on Linux.
/// </summary>
public static class SystemDialogPolicy
{
    /// <summary>
    /// A fixed platform check with no configuration, evaluated on each read.
    /// </summary>
    public static bool UseManagedAvaloniaDialogs => OperatingSystem.IsLinux();
}

/// <summary>
/// Calls Win32's IFileOpenDialog directly through COM to pick files or a folder.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatformAttribute("windows")]
public static partial class Win32NativeFileDialog
{
    /// <summary>
    /// Option flags for IFileOpenDialog.SetOptions; the option properties below combine them with
    /// bitwise OR.
    /// </summary>
    public const uint FosPickFolders = 0x00000020;
    public const uint FosForceFileSystem = 0x00000040;
    public const uint FosAllowMultiSelect = 0x00000200;
    public const uint FosPathMustExist = 0x00000800;
    public const uint FosFileMustExist = 0x00001000;

    /// <summary>
    /// The display-name kind requested from each shell item, so that GetDisplayName yields a
    /// file-system path.
    /// </summary>
    internal const uint SigdnFileSysPath = 0x80058000;

    /// <summary>
    /// Show returns this HRESULT when the user dismisses the dialog, and it maps to an empty result
    /// instead of an exception.
    /// </summary>
    internal const int HresultCancelled = unchecked((int)0x800704C7);

    /// <summary>HRESULTs Windows may return from the picker when a stale path was chosen.</summary>
    internal static bool IsMissingItem(int hr) =>
        hr == unchecked((int)0x80070002) // FILE_NOT_FOUND
        || hr == unchecked((int)0x80070003) // PATH_NOT_FOUND
        || hr == unchecked((int)0x80070490); // NOT_FOUND

    /// <summary>
    /// Calls are dispatched by vtable position, so the member order must match the native interface
    /// exactly; removing or reordering a member would invoke the wrong native method. PreserveSig
    /// makes Show return its HRESULT instead of throwing.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("d57c7288-d4ad-4768-be02-9d969532d960")]
    [System.Runtime.InteropServices.InterfaceType(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    private interface IFileOpenDialog
    {
        [System.Runtime.InteropServices.PreserveSig]
        int Show(nint parent);

        void SetFileTypes(uint cFileTypes, nint rgFilterSpec);
        void SetFileTypeIndex(uint iFileType);
        void GetFileTypeIndex(out uint piFileType);
        void Advise(nint pfde, out uint pdwCookie);
        void Unadvise(uint dwCookie);
        void SetOptions(uint fos);
        void GetOptions(out uint pfos);
        void SetDefaultFolder(IShellItem psi);
        void SetFolder(IShellItem psi);
        void GetFolder(out IShellItem ppsi);
        void GetCurrentSelection(out IShellItem ppsi);

        void SetFileName([System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszName);
        void GetFileName([System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.LPWStr)] out string pszName);
        void SetTitle([System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszTitle);
        void SetOkButtonLabel([System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszText);
        void SetFileNameLabel([System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszLabel);
        void GetResult(out IShellItem ppsi);
        void AddPlace(IShellItem psi, uint fdap);
        void SetDefaultExtension([System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszDefaultExtension);
        void Close(int hr);
        void SetClientGuid(ref Guid guid);
        void ClearClientData();
        void SetFilter(nint pFilter);
        void GetResults(out IShellItemArray ppenum);
        void GetSelectedItems(out IShellItemArray ppsai);
    }

    // The shell's FileOpenDialog coclass (CLSID_FileOpenDialog).
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7")]
    private class FileOpenDialogClass
    {
    }

    /// <summary>
    /// Member order also mirrors the native vtable; only GetDisplayName is called here.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
    [System.Runtime.InteropServices.InterfaceType(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    private interface IShellItem
    {
        void BindToHandler(
            nint pbc,
            ref Guid bhid,
            ref Guid riid,
            out nint ppv);

        void GetParent(out IShellItem ppsi);

        void GetDisplayName(
            uint sigdnName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            out string ppszName);

        void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
        void Compare(IShellItem psi, uint hint, out int piOrder);
    }

    /// <summary>
    /// Only GetCount and GetItemAt are used, but every member before them must stay in place to
    /// keep their slot positions.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("b63ea76d-1f85-456f-a19c-48159efa858b")]
    [System.Runtime.InteropServices.InterfaceType(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    private interface IShellItemArray
    {
        void BindToHandler(
            nint pbc,
            ref Guid bhid,
            ref Guid riid,
            out nint ppvOut);

        void GetPropertyStore(
            int flags,
            ref Guid riid,
            out nint ppv);

        void GetPropertyDescriptionList(
            nint keyType,
            ref Guid riid,
            out nint ppv);

        void GetAttributes(
            int attribFlags,
            uint sfgaoMask,
            out uint psfgaoAttribs);

        void GetCount(out uint pdwNumItems);
        void GetItemAt(uint dwIndex, out IShellItem ppsi);
        void EnumItems(out nint ppenumShellItems);
    }

    /// <summary>
    /// Shows IFileOpenDialog. ownerHwnd can be 0 — the dialog works without a
    /// parent but is brought up unanchored.
    /// <para>
    /// Returns the user-selected paths, or an empty list on cancellation.
    /// Other errors propagate to callers as a normal COM exception.
    /// </para>
    /// </summary>
    public static IReadOnlyList<string> OpenFiles(nint ownerHwnd)
    {
        return Show(ownerHwnd, OpenFilesOptions);
    }

    /// <summary>
    /// Requests multi-select, existing paths and files, and file-system items only.
    /// </summary>
    public static uint OpenFilesOptions { get; } =
        FosAllowMultiSelect | FosPathMustExist | FosFileMustExist | FosForceFileSystem;

    public static string? OpenFolder(nint ownerHwnd)
    {
        var picked = Show(ownerHwnd, OpenFolderOptions);
        // The folder options do not include multi-select, so only the first result is taken; an
        // empty list from a cancellation gives null.
        return picked.Count > 0 ? picked[0] : null;
    }

    public static uint OpenFolderOptions { get; } =
        FosPickFolders | FosForceFileSystem | FosPathMustExist;

    private static IReadOnlyList<string> Show(nint ownerHwnd, uint options)
    {
        // Repeats the platform guard, so the COM activation below is never reached on other
        // systems; they get an empty result, just as on a cancel.
        if(!OperatingSystem.IsWindows())
        {
            return [];
        }

        // Casting the coclass instance to the interface queries for it; the outer finally releases
        // this reference on every exit path.
        var dialog = (IFileOpenDialog)new FileOpenDialogClass();
        try
        {
            dialog.SetOptions(options);

            var hr = dialog.Show(ownerHwnd);
            if(hr == HresultCancelled)
            {
                return [];
            }

            // For a folder pick every failure becomes PickedPathMissingException; for file picks
            // only the three not-found codes do. Other codes are thrown as exceptions, which the
            // outer filter may still convert.
            if(hr < 0)
            {
                if(IsFolderPick(options) || IsMissingItem(hr))
                {
                    throw new PickedPathMissingException(path: null);
                }

                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
            }

            // Both modes read results through a shell item array, so a folder also arrives as the
            // array's first item.
            dialog.GetResults(out var array);
            if(array is null)
            {
                return [];
            }

            try
            {
                array.GetCount(out var count);
                var paths = new List<string>((int)count);
                for(uint i = 0; i < count; i++)
                {
                    array.GetItemAt(i, out var item);
                    if(item is null)
                    {
                        // A null item is skipped; if every item is skipped or unreadable, the
                        // count check after the loop throws.
                        continue;
                    }

                    try
                    {
                        try
                        {
                            item.GetDisplayName(SigdnFileSysPath, out var path);
                            if(!string.IsNullOrWhiteSpace(path))
                            {
                                paths.Add(path);
                            }
                        }
                        catch(Exception ex) when(ex is
                            System.Runtime.InteropServices.COMException or
                            System.IO.FileNotFoundException or
                            System.IO.DirectoryNotFoundException or
                            System.IO.IOException)
                        {
                            // For file picks an unreadable item is skipped and the others are
                            // still returned; for a folder pick the failure aborts the call.
                            if(IsFolderPick(options))
                            {
                                throw new PickedPathMissingException(path: null, ex);
                            }
                        }
                    }
                    finally
                    {
                        // Each item is released right after it is read, including when the folder
                        // branch throws.
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(item);
                    }
                }

                // Example: three items selected and none yielding a path gives a count of 3 and 0
                // paths, so this throws; a count of 0 just returns an empty list.
                if(paths.Count == 0 && count > 0)
                {
                    throw new PickedPathMissingException(path: null);
                }

                return paths;
            }
            finally
            {
                // The array is released before the dialog, including when the item loop throws.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(array);
            }
        }
        catch(Exception ex) when(ex is not PickedPathMissingException &&
            ShouldTreatAsMissing(options, ex))
        {
            // Reached for exceptions from any step above, including ThrowExceptionForHR, when
            // ShouldTreatAsMissing matches; all other exceptions propagate unchanged.
            throw new PickedPathMissingException(path: null, ex);
        }
        finally
        {
            // The dialog is released last, after the array and its items, on every path, including
            // early returns and throws.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(dialog);
        }
    }

    private static bool IsFolderPick(uint options) => (options & FosPickFolders) != 0;

    /// <summary>
    /// File and directory not-found exceptions, or a not-found HResult, always count as missing; a
    /// COMException counts only for a folder pick. Example: a COMException with an unrelated
    /// HResult during a file pick propagates as is.
    /// </summary>
    private static bool ShouldTreatAsMissing(uint options, Exception ex) =>
        ex is not PickedPathMissingException &&
        (ex is System.IO.FileNotFoundException or System.IO.DirectoryNotFoundException ||
            IsMissingItem(ex.HResult) ||
            IsFolderPick(options) && ex is System.Runtime.InteropServices.COMException);
}
