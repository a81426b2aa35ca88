/*
 * Declares an async save of raw bytes under a suggested file name, returning a bool.
 */
namespace SollaTro.App.Services.FileSave;

public interface IFileSaveService
{
    Task<bool> SaveAsync(string suggestedFileName, byte[] content);
}
