namespace SollaTro.App.Services.InvoiceExport;

/// <summary>
/// Invoice → PDF pipeline. Converts the invoice HTML to PDF and opens the result in the OS default PDF viewer.
/// </summary>
public interface IInvoiceExportService
{
    /// <summary>Renders the complete invoice HTML document to PDF bytes.</summary>
    Task<byte[]> ConvertToPdfAsync(string html);

    /// <summary>
    /// Hands the PDF to the OS default viewer.
    /// False when the viewer couldn't be launched.
    /// </summary>
    Task<bool> OpenAsync(byte[] pdfBytes, string suggestedFileName);
}
