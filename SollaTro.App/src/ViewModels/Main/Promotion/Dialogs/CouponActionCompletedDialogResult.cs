namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// Result returned when the coupon-completed dialog is closed.
/// </summary>
/// <param name="GoToDashboard">True when user chooses to open dashboard.</param>
public sealed record CouponActionCompletedDialogResult(bool GoToDashboard);
