using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace SollaTro.App.Views;

/// <summary>
/// Startup splash window. Draws the brand image stretched to the window, then renders the
/// two branding lines (copyright + powered-by) on top through a Grid.
///
/// The window's own background is transparent, so the area outside the rounded card
/// is transparent; the card is clipped to its rounded rect (a plain rectangle on a
/// transparent window would show dark square corners). The card fills the whole window.
/// </summary>
public partial class SplashWindow : Window
{
    /// <summary>Corner radius of the card (and of the card clip) in device-independent pixels.</summary>
    private const double SplashCornerRadius = 16;

    /// <summary>
    /// Creates the splash window.
    /// </summary>
    public SplashWindow()
    {
        this.InitializeComponent();

        // Branding copy — the two lines are rendered here so the artwork never carries them.
        // Product name is technical: left in English on purpose.
        CopyrightText.Text = SplashCopy.CopyrightLine(DateTime.Now);
        PoweredByText.Text = "Powered by talbeMex Viet Nam JSC";

        // Keep the card clip in sync with the card size (fires on open and any resize).
        this.SplashCard.SizeChanged += (_, _) => ApplyCornerClip();
    }

    /// <summary>
    /// Clips the card to its rounded rect so that the corners stay rounded (no dark square
    /// corners on the transparent window). Recomputes on <see cref="Control.SizeChanged"/> of the card.
    /// </summary>
    private void ApplyCornerClip()
    {
        // Bounds is in device-independent pixels, the same unit as SplashCornerRadius, so the clip
        // matches the XAML CornerRadius of 16 at any DPI.
        double w = this.SplashCard.Bounds.Width;
        double h = this.SplashCard.Bounds.Height;
        // Zero or negative size means the card has not been measured; a clip built then would hide
        // the whole card.
        if (w <= 0 || h <= 0)
        {
            return; // not laid out yet; a later SizeChanged will fire.
        }

        // Clip the card (it sits at 0,0 filling the client area) to its rounded rect.
        this.SplashCard.Clip = new RectangleGeometry(
            new Rect(0, 0, w, h),
            SplashCornerRadius,
            SplashCornerRadius);
    }
}
