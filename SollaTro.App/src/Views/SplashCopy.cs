namespace SollaTro.App.Views;

/// <summary>The splash window's copyright line.</summary>
public static class SplashCopy
{
    public static string CopyrightLine(DateTime now) => $"Copyright © {now.Year} talbeMex GPU. All rights reserved.";
}
