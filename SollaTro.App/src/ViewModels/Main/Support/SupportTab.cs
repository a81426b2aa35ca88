namespace SollaTro.App.ViewModels.Main.Support;

/// <summary>
/// Sous-onglets de l'onglet "Espace support" du bureau.
/// <list type="bullet">
///   <item><description>Centre support</description></item>
///   <item><description>Historique rapports</description></item>
///   <item><description>Historique discussions</description></item>
/// </list>
/// </summary>
public enum SupportTab
{
    /// <summary>
    /// Center is the zero value, so an unset SupportTab opens the support center.
    /// </summary>
    Center,
    ReportHistory,
    ChatHistory,
}
