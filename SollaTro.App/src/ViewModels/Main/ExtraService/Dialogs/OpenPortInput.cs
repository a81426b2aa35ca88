namespace SollaTro.App.ViewModels.Main.ExtraService.Dialogs;

/// <summary>The open-port popup's port list: digits separated by single commas.</summary>
public static class OpenPortInput
{
    /// <summary>The text with everything but digits and commas dropped, and repeated commas made one.</summary>
    public static string PortList(string text)
    {
        var kept = new string(text.Where(c => char.IsDigit(c) || c == ',').ToArray());
        while (kept.Contains(",,"))
            kept = kept.Replace(",,", ",");
        return kept;
    }

    /// <summary>The distinct ports (1 to 65535) the list names.</summary>
    public static List<int> Ports(string? text) =>
        PortList(text ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(part => int.TryParse(part, out var port) ? port : 0)
            .Where(port => port is > 0 and <= 65535).Distinct().ToList();
}
