using System.Diagnostics;
using SollaTro.Core.Common;
using NReco.PdfGenerator;

namespace SollaTro.App.Services.InvoiceExport;

/// <summary>
/// Renders an invoice's HTML document to PDF bytes, then saves and opens that file via the
/// existing <see cref="UrlLauncher"/> mechanism. The HTML document carries its own @page
/// rules, so whichever converter runs must respect @page instead of adding its own margins.
/// </summary>
public sealed class InvoiceExportService : IInvoiceExportService
{
    /// <summary>
    /// Chromium-based browsers that print the HTML document and honour @page, tried in
    /// order. The list depends on the OS: install paths on Windows and macOS, executable
    /// names resolved through PATH on Linux.
    /// </summary>
    private static readonly string[] ChromiumCandidates =
        OperatingSystem.IsWindows()
            ? new[]
              {
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft", "Edge", "Application", "msedge.exe"),
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft", "Edge", "Application", "msedge.exe"),
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Edge", "Application", "msedge.exe"),
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Google", "Chrome", "Application", "chrome.exe"),
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Google", "Chrome", "Application", "chrome.exe"),
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "Application", "chrome.exe"),
              }
            : OperatingSystem.IsMacOS()
                ? new[]
                  {
                      "/Applications/Google Chrome.app/Contents/MacOS/Google Chrome",
                      "/Applications/Microsoft Edge.app/Contents/MacOS/Microsoft Edge",
                      "/Applications/Chromium.app/Contents/MacOS/Chromium",
                      "/Applications/Brave Browser.app/Contents/MacOS/Brave Browser",
                  }
                : new[]
                  {
                      "google-chrome", "google-chrome-stable", "chromium", "chromium-browser",
                      "microsoft-edge", "microsoft-edge-stable", "brave-browser",
                  };

    /// <summary>
    /// Every tool conversion is wrapped in this budget — a hung converter must not hang
    /// the client.
    /// </summary>
    private static readonly TimeSpan ToolTimeout = TimeSpan.FromSeconds(60);

    public async Task<byte[]?> ConvertToPdfAsync(string html)
    {
        // A fresh GUID-named folder per call keeps concurrent exports from sharing input, output
        // or browser profile files. The "N" format is 32 hex digits with no hyphens.
        var workDir = Path.Combine(Path.GetTempPath(), "talbemex-invoice-" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(workDir);
            var inputPath = Path.Combine(workDir, "invoice.html");
            var outputPath = Path.Combine(workDir, "invoice.pdf");

            // No converter may impose its own page margins: the HTML's @page rules set the
            // page and content margins.
            html = WithZeroBrowserMargin(html);
            await File.WriteAllTextAsync(inputPath, html);

            // 1. A real browser.
            var chromium = await ConvertWithChromiumAsync(workDir, inputPath, outputPath);
            // A null result means "try the next converter". Only a thrown exception skips the
            // rest, via the outer catch.
            if (chromium != null) return chromium;

            // 2. wkhtmltopdf — margins are pinned to zero explicitly.
            var wkhtml = await ConvertWithWkHtmlToPdfAsync(inputPath, outputPath);
            if (wkhtml != null) return wkhtml;

            // 3. NReco, on Windows only, with the already-zeroed HTML.
            if (OperatingSystem.IsWindows())
                return await Task.Run(() => ConvertWithNReco(html));

            // This is reached on macOS and Linux when neither the browser nor wkhtmltopdf produced
            // output.
            return null;
        }
        catch (Exception ex)
        {
            AppLog.Error(typeof(InvoiceExportService), "Invoice PDF conversion failed.", ex);
            return null;
        }
        finally
        {
            // This runs after the converted bytes are already in memory, so removing the folder,
            // including the browser profile, cannot affect the returned PDF.
            TryDeleteDirectory(workDir);
        }
    }

    /// <summary>
    /// NReco fallback, used on Windows only. Its margins are zeroed here as well, so the
    /// document's own CSS decides the layout.
    /// </summary>
    private static byte[]? ConvertWithNReco(string html)
    {
        try
        {
            var converter = new HtmlToPdfConverter
            {
                Margins = new PageMargins { Top = 0, Bottom = 0, Left = 0, Right = 0 },
            };
            return converter.GeneratePdf(html);
        }
        catch (Exception ex)
        {
            AppLog.Error(typeof(InvoiceExportService), "NReco PDF conversion failed.", ex);
            return null;
        }
    }

    /// <summary>
    /// A <c>@page { margin: 0 }</c> rule injected before the document's closing head tag
    /// (or at the very start when there is none), so no converter adds margins of its own.
    /// </summary>
    private static string WithZeroBrowserMargin(string html)
    {
        const string rule = "<style>@page{margin:0}</style>";
        // The first "</head>" is found ignoring case. For "<html><head></head>…" the rule lands
        // just before "</head>", after any head content already there. Without a head tag, the
        // rule is prepended instead.
        var head = html.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
        return head >= 0 ? html.Insert(head, rule) : rule + html;
    }

    /// <summary>
    /// Headless browser printing, trying each candidate browser in turn with
    /// <c>--print-to-pdf</c>.
    /// </summary>
    private static async Task<byte[]?> ConvertWithChromiumAsync(string workDir, string inputPath, string outputPath)
    {
        // A dedicated profile inside the work directory, isolated from the user's own profile.
        var profileDir = Path.Combine(workDir, "profile");
        // Candidates are tried in order and the first that yields a non-empty PDF wins. A path or
        // name that isn't installed makes Process.Start throw, which RunToolAsync logs as a
        // warning and turns into null, so the loop moves on.
        foreach (var candidate in ChromiumCandidates)
        {
            var psi = new ProcessStartInfo(candidate)
            {
                UseShellExecute = false,
                ArgumentList =
                {
                    "--headless=new",
                    "--disable-gpu",
                    "--user-data-dir=" + profileDir,
                    "--no-first-run",
                    // Keep the browser from adding a URL/date header or footer.
                    "--no-pdf-header-footer",
                    // Give the page's layout/paint pipeline time to settle before the PDF
                    // is captured (--virtual-time-budget, milliseconds of virtual time).
                    "--virtual-time-budget=10000",
                    "--print-to-pdf=" + outputPath,
                    new Uri(inputPath).AbsoluteUri,
                },
            };
            SessionEnvironment.ApplyTo(psi);

            var bytes = await RunToolAsync(psi, outputPath);
            if (bytes != null) return bytes;
        }
        return null;
    }

    /// <summary>
    /// wkhtmltopdf conversion, shared by every OS. The executable is the unqualified name,
    /// resolved through PATH. Margins are pinned to zero, matching the browser path.
    /// </summary>
    private static async Task<byte[]?> ConvertWithWkHtmlToPdfAsync(string inputPath, string outputPath)
    {
        var psi = new ProcessStartInfo("wkhtmltopdf") { UseShellExecute = false };
        psi.ArgumentList.Add("--quiet");
        psi.ArgumentList.Add("--margin-top"); psi.ArgumentList.Add("0");
        psi.ArgumentList.Add("--margin-bottom"); psi.ArgumentList.Add("0");
        psi.ArgumentList.Add("--margin-left"); psi.ArgumentList.Add("0");
        psi.ArgumentList.Add("--margin-right"); psi.ArgumentList.Add("0");
        psi.ArgumentList.Add(inputPath);
        psi.ArgumentList.Add(outputPath);
        SessionEnvironment.ApplyTo(psi);
        return await RunToolAsync(psi, outputPath);
    }

    /// <summary>Runs a conversion tool and returns the bytes it wrote, or null when it
    /// fails, times out, or is not installed.</summary>
    private static async Task<byte[]?> RunToolAsync(ProcessStartInfo psi, string outputPath)
    {
        // Redirection must be on for StandardOutput and StandardError to be readable below.
        // CreateNoWindow keeps a console from flashing up on Windows.
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.CreateNoWindow = true;
        psi.WindowStyle = ProcessWindowStyle.Hidden;

        Process? process = null;
        try
        {
            process = Process.Start(psi);
            // Process.Start can return null without throwing, and that counts as a failed tool.
            if (process == null) return null;

            // Drain both pipes concurrently so a chatty tool cannot fill its OS pipe
            // buffer and block before exiting.
            var stderr = process.StandardError.ReadToEndAsync();
            var stdout = process.StandardOutput.ReadToEndAsync();

            // The budget applies per tool run, not per export. On Windows, six browser candidates
            // plus wkhtmltopdf can each use the full 60 s, so a worst case is about 7 × 60 = 420
            // s.
            using var timeout = new CancellationTokenSource(ToolTimeout);
            try
            {
                await process.WaitForExitAsync(timeout.Token);
            }
            catch (OperationCanceledException)
            {
                // The whole tree is killed because a headless browser starts child processes that
                // would otherwise outlive the parent.
                TryKill(process);
                AppLog.Error(typeof(InvoiceExportService), psi.FileName + " timed out rendering the invoice PDF.");
                return null;
            }

            // An absent or empty output file is the failure signal; the exit code is only
            // logged.
            if (!File.Exists(outputPath))
            {
                // Both output tasks are awaited only after the process has exited, when its pipes
                // are closed and the reads can complete.
                AppLog.Error(typeof(InvoiceExportService), string.Format("{0} exited {1} without writing a PDF: {2}{3}", psi.FileName, process.ExitCode, await stderr, await stdout));
                return null;
            }

            var bytes = await File.ReadAllBytesAsync(outputPath);
            // A zero-length file is treated like a missing one, so the caller falls through to the
            // next converter.
            return bytes.Length == 0 ? null : bytes;
        }
        catch (Exception ex)
        {
            AppLog.Warn(typeof(InvoiceExportService), "PDF converter '" + psi.FileName + "' unusable: " + ex.Message);
            return null;
        }
        finally
        {
            // Disposing releases the process handle only. It does not stop a still-running
            // process; that happens only through TryKill.
            process?.Dispose();
        }
    }

    public async Task<bool> OpenAsync(byte[] pdfBytes, string suggestedFileName)
    {
        try
        {
            // The file goes straight into the temp folder under the given name, replacing any file
            // already there with that name.
            var filePath = Path.Combine(Path.GetTempPath(), suggestedFileName);
            await File.WriteAllBytesAsync(filePath, pdfBytes);
            // The result reports whether the launcher managed to open the file; any write or
            // launch exception becomes false.
            return UrlLauncher.Open(filePath);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static void TryKill(Process process)
    {
        // Killing is best effort. The process may already have exited between the timeout and this
        // call.
        try { process.Kill(entireProcessTree: true); } catch (Exception) { }
    }

    private static void TryDeleteDirectory(string path)
    {
        // Cleanup failures are swallowed so they can never replace the conversion result or its
        // null.
        try { if (Directory.Exists(path)) Directory.Delete(path, recursive: true); } catch (Exception) { }
    }
}
