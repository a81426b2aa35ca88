// Stand-in for the unserved NReco.PdfGenerator package: only the members SollaTro calls. The HTML goes to
// wkhtmltopdf (Debian's package) on standard input and the PDF comes back on standard output.
using System.Diagnostics;
using System.Globalization;

namespace NReco.PdfGenerator;

public class PageMargins
{
    public float? Top { get; set; }
    public float? Bottom { get; set; }
    public float? Left { get; set; }
    public float? Right { get; set; }
}

public class HtmlToPdfConverter
{
    public PageMargins Margins { get; set; } = new();

    /// <summary>The PDF of <paramref name="html"/>; throws when wkhtmltopdf is missing or fails.</summary>
    public byte[] GeneratePdf(string html)
    {
        var psi = new ProcessStartInfo("wkhtmltopdf")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        psi.ArgumentList.Add("--quiet");
        foreach (var (name, value) in new[] { ("top", Margins.Top), ("bottom", Margins.Bottom), ("left", Margins.Left), ("right", Margins.Right) })
        {
            if (value is null) continue;
            psi.ArgumentList.Add("--margin-" + name);
            psi.ArgumentList.Add(value.Value.ToString(CultureInfo.InvariantCulture) + "mm");
        }
        psi.ArgumentList.Add("-");
        psi.ArgumentList.Add("-");
        using var process = Process.Start(psi) ?? throw new InvalidOperationException("wkhtmltopdf did not start.");
        var stderr = process.StandardError.ReadToEndAsync();
        var stdout = new MemoryStream();
        var copy = process.StandardOutput.BaseStream.CopyToAsync(stdout);
        process.StandardInput.Write(html);
        process.StandardInput.Close();
        copy.GetAwaiter().GetResult();
        process.WaitForExit();
        if (process.ExitCode != 0 || stdout.Length == 0)
            throw new InvalidOperationException("wkhtmltopdf failed: " + stderr.GetAwaiter().GetResult());
        return stdout.ToArray();
    }
}
