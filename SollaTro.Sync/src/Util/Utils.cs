/*
 * Static helpers that turn local Windows paths into slash-separated remote paths, trim and split
 * such paths, hash strings into ids, and measure or list local files and folders. Ids are MD5
 * written as uppercase hex. Sizes leave out files that cannot be opened for reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SollaTro.Core.Dto.Content.Tasks;

namespace SollaTro.Sync.Util;

public class Utils
{
    /**S3 relative path**/
    public static string FormatKeepLocalPath(string path)
    {
        // Keeps only the folder part and drops colons, so C:\data\a.txt becomes /C/data.
        string pathfolder = Path.GetDirectoryName(path);
        // just for windows local path on s3
        pathfolder = pathfolder.Replace(":", "");

        pathfolder = "/" + Utils.FormatUrlToForward(pathfolder);
        return pathfolder;
    }

    /**S3 relative path**/
    public static string FormatLocalPathToS3Path(string path)
    {
        // just for windows local path on s3
        var pathfolder = path.Replace(":", "");
        // Keeps the whole path, so C:\data\a.txt becomes /C/data/a.txt.
        pathfolder = "/" + FormatUrlToForward(pathfolder);
        return pathfolder;
    }

    public static string FormatUrlToForward(string path)
    {
        return path.Replace("\\", "/");
    }

    public static string FormatUrlToBackward(string path)
    {
        return path.Replace("/", "\\");
    }

    public static string TrimPath(string path)
    {
        // Removes at most one slash at each end: /a/b/ becomes a/b, and a lone slash is returned
        // as is.
        if (path == "/")
        {
            return path;
        }

        string trimpath = path;
        if (trimpath.StartsWith("/"))
        {
            trimpath = trimpath.Substring(1, trimpath.Length - 1);
        }

        if (trimpath.EndsWith("/"))
        {
            trimpath = trimpath.Substring(0, trimpath.Length - 1);
        }

        return trimpath;
    }

    public static string GetPathParentFolder(string path)
    {
        var parent_folder = string.Empty;

        if (!string.IsNullOrEmpty(path))
        {
            // Cuts at the last slash: /a/b gives /a, /a gives /, a name with no slash gives /, and
            // null or empty gives an empty string.
            if (path.Contains("/"))
            {
                parent_folder = path.Substring(0, path.LastIndexOf("/"));
                if (string.IsNullOrEmpty(parent_folder))
                {
                    parent_folder = "/";
                }
            }
            else
            {
                return "/";
            }
        }

        return parent_folder;
    }

    public static string GenLocalIdObject(string userId, string path)
    {
        // Uppercase hex MD5 of the UTF-8 bytes of the two strings joined with no separator.
        // Changing the order changes every id produced; changing the encoding changes the ids of
        // non-ASCII input.
        return MD5(userId + path);
    }

    public static string MD5(string input)
    {
        // Each of the 16 hash bytes becomes two uppercase hex digits, giving 32 characters.
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }

        return sb.ToString();
    }

    public static bool LocalPathIsFolder(string localPath)
    {
        FileAttributes attr = File.GetAttributes(localPath);
        return attr.HasFlag(FileAttributes.Directory);
    }

    public static long GetSizeOfLocal(string localPath, bool isFolder)
    {
        if (isFolder)
        {
            // A missing folder measures 0.
            if (!Directory.Exists(localPath))
                return 0;

            var directory = new DirectoryInfo(localPath);
            long size = 0;
            foreach (var file in directory.EnumerateFiles("*.*", SearchOption.AllDirectories))
            {
                // Files that IsLocked reports, which includes any that can no longer be opened,
                // are left out of the total.
                if (IsLocked(file.FullName))
                    continue;

                // Check the file still exist;
                if (file.Exists)
                    size += file.Length;
            }

            return size;
        }
        else
        {
            var file = new FileInfo(localPath);
            if (file.Exists && !IsLocked(file.FullName))
                return file.Length;

            return 0;
        }
    }

    public static long GetTotalSize(List<string> lsFilePaths)
    {
        long total = 0;
        // Paths that do not exist add nothing; the TaskDetailDto overload below applies the same
        // rule to each Path.
        foreach (var filePath in lsFilePaths)
        {
            var file = new FileInfo(filePath);
            if (file.Exists)
                total += file.Length;
        }

        return total;
    }

    public static long GetTotalSize(List<TaskDetailDto> taskDetailDtos)
    {
        long total = 0;
        foreach (var taskDetailDto in taskDetailDtos)
        {
            var file = new FileInfo(taskDetailDto.Path);
            if (file.Exists)
                total += file.Length;
        }

        return total;
    }

    public static string GetNameFromLocalPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        int end = path.Length;
        // Trailing separators of either kind are skipped first, so C:\dir\file.txt\ yields
        // file.txt. A path made only of separators yields an empty string, and null or empty input
        // yields null.
        while ((end > 0) && ((path[end - 1] == '\\') || (path[end - 1] == '/')))
        {
            --end;
        }
        if (end == 0)
        {
            return string.Empty;
        }

        int start = end - 1;
        while ((start >= 0) && (path[start] != '\\') && (path[start] != '/'))
        {
            --start;
        }

        return path.Substring(start + 1, end - start - 1);
    }

    public static string GetExtensionName(string fileName)
    {
        if (!string.IsNullOrEmpty(fileName))
        {
            // Takes the text after the last dot, so report.tar.gz gives gz; with no dot the whole
            // name comes back and is turned into an empty string.
            var ext_name = fileName.Substring(fileName.LastIndexOf(".") + 1,
                fileName.Length - fileName.LastIndexOf(".") - 1);
            if (ext_name == fileName)
            {
                ext_name = "";
            }

            return ext_name;
        }

        return null;
    }

    public static string GenEventId(string src, string des, string currentTime)
    {
        // Uses the same hashing as GenLocalIdObject, over the three strings joined with no
        // separator.
        return MD5(src + des + currentTime);
    }

    public static List<FileInfo> GetAllFileFromFolder(string folderPath)
    {
        // A missing folder gives null rather than an empty list, here and in the two listers
        // below.
        if (!Directory.Exists(folderPath))
            return null;

        var directory = new DirectoryInfo(folderPath);
        return directory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToList();
    }
    
    public static List<DirectoryInfo> GetAllFolderFromFolder(string folderPath)
    {
        if (!Directory.Exists(folderPath))
            return null;

        var directory = new DirectoryInfo(folderPath);
        return directory.EnumerateDirectories("*", SearchOption.AllDirectories).ToList();
    }
    
    public static List<DirectoryInfo> GetAllEmptyFolderFromFolder(string folderPath)
    {
        if (!Directory.Exists(folderPath))
            return null;

        var directory = new DirectoryInfo(folderPath);
        // A folder counts as empty when no file exists anywhere below it, so a folder holding only
        // empty folders is listed along with them.
        return directory.EnumerateDirectories("*", SearchOption.AllDirectories).Where(x => x.EnumerateFiles("*.*", SearchOption.AllDirectories).ToList().Count == 0).ToList();
    }

    /// <summary>
    /// Gets the indexes of substrings within a string
    /// </summary>
    /// <param name="source">String to search</param>
    /// <param name="searchString">string to search for</param>
    /// <returns>a List of Int32</returns>
    public static List<Int32> GetPositions(String source, String searchString)
    {
        List<Int32> retVal = new List<Int32>();

        Int32 start = -1;
        while (true)
        {
            // Each search starts one past the last hit, so overlapping matches are found. For aa
            // in aaaa this returns 1 and 2, because a hit at index 0 is not added.
            start = source.IndexOf(searchString, start + 1);
            if (start == -1)
            {
                break;
            }
            else
            {
                if (start != 0)
                {
                    retVal.Add(start);
                }
            }
        }

        return retVal;
    }

    //check file is exclusively used
    public static bool IsLocked(string path)
    {
        try
        {
            // Any failure to open for reading, including a missing file or denied access, counts
            // as locked.
            FileStream stream = File.OpenRead(path);
            stream.Close();
            return false;
        }
        catch (Exception)
        {
            return true;
        }
    }
    
    public static string formatPathEndWithSe(string path)
    {
        // Null, empty and a lone slash all map to /; anything else gets a trailing slash if it
        // lacks one.
        if (path == "/" || path == "" || path == null)
            return "/";

        if (!path.EndsWith("/"))
        {
            return path + "/";
        }
        return path;
    }
    
}
