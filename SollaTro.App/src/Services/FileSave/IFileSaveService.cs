using System.Threading.Tasks;

namespace SollaTro.App.Services.FileSave;

/// <summary>
/// Implementations may be called from any thread.
/// </summary>
public interface IFileSaveService
{
    /// <summary>
    /// Opens a native save dialog for <paramref name="content" />.
    /// Returns <see langword="true" /> once the bytes are written, or
    /// <see langword="false" /> when the dialog is cancelled.
    /// </summary>
    Task<bool> SaveAsync(string suggestedFileName, byte[] content);
}
