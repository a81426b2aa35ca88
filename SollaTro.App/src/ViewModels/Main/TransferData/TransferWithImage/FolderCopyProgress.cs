using SollaTro.Core.Dto.TransferWithImage;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Enums.TransferWithImage;
using Newtonsoft.Json;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

public readonly record struct FolderListingEntry(
    string Path,
    bool IsFolder,
    long Size);

/// <summary>
/// Pure conversions used by the “Copy Data To Image” dialog.  The VM owns UI
/// collections and button state, while the policy here is covered without
/// booting a full desktop shell.
/// </summary>
public static class FolderCopyProgress
{
    /// <summary>Determines whether the copy contract contains a recursive job.</summary>
    public static bool HasFolder(string data)
    {
        foreach (var item in ReadItems(data))
            if (item.IsFolder) return true;
        return false;
    }

    /// <summary>
    /// Parses the exact existing copy request contract.  Backend folder jobs
    /// already exist; the Desktop only needs to identify them.
    /// </summary>
    public static IReadOnlyList<SelectedItem> ReadItems(string data)
    {
        // Null, blank or malformed JSON, and a null result, all yield an empty list rather than an
        // error.
        if (string.IsNullOrWhiteSpace(data)) return [];
        try
        {
            return JsonConvert.DeserializeObject<List<AddJobCopyDataRequest>>(data)
                ?.Where(item => !string.IsNullOrWhiteSpace(item.SourceFile))
                  .Select(item => new SelectedItem(
                      item.SourceFile,
                      item.DestFile ?? string.Empty,
                      item.SourceIsFolder))
                  .ToArray() ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    /// <summary>Joins the destination directory with a single selected name.</summary>
    public static string DestinationPath(string source, string destinationDirectory)
    {
        var name = ItemName(source);
        var directory = (destinationDirectory ?? string.Empty)
            .Replace('\\', '/')
            .TrimEnd('/');
        // An empty or root directory becomes "/name", never "//name".
        return string.IsNullOrEmpty(directory) || directory == "/"
            ? "/" + name
            : directory + "/" + name;
    }

    /// <summary>Returns the final segment from a remote path.</summary>
    public static string ItemName(string path)
    {
        // Trailing separators are dropped first, so "a/b/" yields "b".
        var normalized = path.Replace('\\', '/').TrimEnd('/');
        var index = normalized.LastIndexOf('/');
        return index < 0 ? normalized : normalized[(index + 1)..];
    }

    /// <summary>Computes file movement beyond the baseline taken before a copy.</summary>
    public static long TransferredFiles(long destinationFiles, long baselineFiles)
        => Math.Max(0, destinationFiles - baselineFiles);

    /// <summary>
    /// Applies backend destination measurements to the existing DTO without
    /// regressing progress if a passive audit is temporarily skipped while the
    /// normal job API still answers.
    /// </summary>
    public static void Apply(
        JobTransferWithImageDto job,
        long totalFiles,
        long copiedFiles,
        long totalBytes,
        long copiedBytes)
    {
        // Totals only grow, and are clamped to int.MaxValue because the DTO stores file counts as
        // int.
        if (totalFiles > job.TotalFile)
            job.TotalFile = totalFiles > int.MaxValue ? int.MaxValue : (int)totalFiles;
        var boundedFiles = copiedFiles;
        // Copied files are capped at the known total, but only once a total exists; with no total
        // the raw count is kept.
        if (job.TotalFile > 0 && boundedFiles > job.TotalFile)
            boundedFiles = job.TotalFile;
        // Counts only rise, so a smaller or skipped measurement never moves progress backwards.
        if (boundedFiles > job.FileTransferred)
            job.FileTransferred = boundedFiles > int.MaxValue
                ? int.MaxValue
                : (int)boundedFiles;
        if (totalBytes > job.TotalByte) job.TotalByte = totalBytes;
        if (copiedBytes > job.ByteTransferred) job.ByteTransferred = copiedBytes;
        // Any observed movement promotes a pending job to processing; other statuses are left
        // alone.
        if ((boundedFiles > 0 || copiedBytes > 0) &&
            job.Status == JobTransferWithImageStatus.Pending)
            job.Status = JobTransferWithImageStatus.Processing;
        if (job.Status == JobTransferWithImageStatus.Finish &&
            job.TotalFile > job.FileTransferred)
            job.FileTransferred = job.TotalFile;
        // With no known total there is no percentage to compute, so Percent keeps its previous
        // value.
        if (job.TotalFile <= 0) return;
        // A finished job always shows all files and 100 percent, whatever the measurements said.
        if (job.Status == JobTransferWithImageStatus.Finish)
        {
            job.FileTransferred = job.TotalFile;
            job.Percent = 100;
            return;
        }
        // Example: 3 of 8 files gives 37.5; the clamp guards against values above 100.
        var percent = job.FileTransferred * 100d / job.TotalFile;
        job.Percent = percent >= 100 ? 100 : percent;
    }

    public readonly record struct SelectedItem(
        string Source,
        string DestinationDirectory,
        bool IsFolder);
}
