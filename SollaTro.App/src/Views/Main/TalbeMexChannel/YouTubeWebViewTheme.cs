/*
 * Sets the preferred color scheme of a WebView2 profile on Windows through raw COM calls.
 * UseAppProfile names the profile when the Windows environment is requested. TryApply later takes
 * the native CoreWebView2 pointer and queries a further interface. It reads a getter from that
 * interface's vtable to fetch the profile, then wraps the profile as a COM interface and writes
 * the scheme. A failed HRESULT or null pointer returns false, and finally blocks release the
 * acquired references.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Platform;

namespace SollaTro.App.Views.Main.TalbeMexChannel;

internal static class YouTubeWebViewTheme
{
    /// <summary>
    /// UseAppProfile assigns this as the WebView2 environment's profile name.
    /// </summary>
    public const string ProfileName = "talbemex-youtube";

    private const int PreferredColorSchemeLight = 1;
    private const int PreferredColorSchemeDark = 2;
    /// <summary>
    /// Index into the queried interface's vtable, which is scaled by pointer size for the byte
    /// offset; on 64-bit, 105 * 8 = 840.
    /// </summary>
    private const int GetProfileSlot = 105;

    private static readonly Guid CoreWebView2_13 = new("f75f09a8-667e-4983-88d6-c8773f315e84");

    public static void UseAppProfile(WebViewEnvironmentRequestedEventArgs e)
    {
        // Environment args for other platforms are left unchanged.
        if (e is WindowsWebView2EnvironmentRequestedEventArgs windows)
            windows.ProfileName = ProfileName;
    }

    public static bool TryApply(NativeWebView webView, bool isLight)
    {
        if (!OperatingSystem.IsWindows())
            return false;

        if (webView.TryGetPlatformHandle() is not IWindowsWebView2PlatformHandle platform ||
            platform.CoreWebView2 == IntPtr.Zero)
        {
            return false;
        }

        // On success QueryInterface adds a reference, which the outer finally releases.
        if (Marshal.QueryInterface(platform.CoreWebView2, in CoreWebView2_13, out var coreWebView213) != 0 ||
            coreWebView213 == IntPtr.Zero)
        {
            return false;
        }

        var profileHandle = IntPtr.Zero;
        try
        {
            // A COM object's first pointer is its vtable, and the native getter read from it takes
            // the object itself as its this argument.
            var vtable = Marshal.ReadIntPtr(coreWebView213);
            var getProfile = Marshal.GetDelegateForFunctionPointer<GetProfileDelegate>(
                Marshal.ReadIntPtr(vtable, GetProfileSlot * IntPtr.Size));
            // profileHandle is set before any return, so the finally can release it even when the
            // HRESULT fails.
            if (getProfile(coreWebView213, out profileHandle) != 0 || profileHandle == IntPtr.Zero)
                return false;

            // The wrapper holds its own reference, released by ReleaseComObject, apart from the
            // raw handle's reference.
            var profile = (IYouTubeWebViewProfile)Marshal.GetObjectForIUnknown(profileHandle);
            try
            {
                var scheme = isLight ? PreferredColorSchemeLight : PreferredColorSchemeDark;
                // Only a zero HRESULT counts as success.
                return profile.put_PreferredColorScheme(scheme) == 0;
            }
            finally
            {
                Marshal.ReleaseComObject(profile);
            }
        }
        finally
        {
            if (profileHandle != IntPtr.Zero)
                Marshal.Release(profileHandle);
            Marshal.Release(coreWebView213);
        }
    }

    [ComImport]
    [Guid("79110ad3-cd5d-4373-8bc3-c60658f17a5f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IYouTubeWebViewProfile
    {
        [PreserveSig] int get_ProfileName(out IntPtr value);
        [PreserveSig] int get_IsInPrivateModeEnabled(out int value);
        [PreserveSig] int get_ProfilePath(out IntPtr value);
        [PreserveSig] int get_DefaultDownloadFolderPath(out IntPtr value);
        [PreserveSig] int put_DefaultDownloadFolderPath([MarshalAs(UnmanagedType.LPWStr)] string value);
        [PreserveSig] int get_PreferredColorScheme(out int value);
        [PreserveSig] int put_PreferredColorScheme(int value);
    }

    /// <summary>
    /// Native getter signature: explicit this pointer, out profile pointer and HRESULT return.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    private delegate int GetProfileDelegate(IntPtr self, out IntPtr profile);
}
