/*
 * Builds remote object paths from local folder trees, and pulls names, extensions and local target
 * folders back out of remote paths. Upload lists come in two styles. The relative style places the
 * tree under a destination folder, using the source folder's own name. The keep-local-path style
 * mirrors the full local path with colons dropped. Prefix stripping works by length alone, so each
 * caller must pass a path that really starts with the given prefix.
 */
using System.Collections.Generic;
using System.IO;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Util;

namespace SollaTro.Sync.Util;

class UtilsAwsS3
{
    /*For Path S3*/
    public static string CombineS3Path(string path1, string path2)
    {
        // On Windows, trailing / and then \ are trimmed from both parts, and the parts are joined
        // with nothing between. So path2 must bring its own leading slash: /root/ and /a/ give
        // /root/a. An empty path2 returns the trimmed path1.
        string path1_new =
            path1.TrimEnd(Path.AltDirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        string path2_new = path2.TrimEnd(Path.AltDirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);

        if (string.IsNullOrEmpty(path2_new))
            return path1_new;
        return path1_new + path2_new;
    }

    public static string GetNameFolderFormPathS3(string rootPrefix, string path)
    {
        // With prefix /root/ and path /root/x/y.txt this returns x/y.txt; a path shorter than the
        // prefix makes Substring throw.
        return path.Substring(rootPrefix.Length, path.Length - rootPrefix.Length);
    }

    public static string GetRawPathFormPathS3(string userRootPath, string path)
    {
        return path.Substring(userRootPath.Length, path.Length - userRootPath.Length);
    }

    public static string GetFileNameFromS3Path(string path)
    {
        // A trailing slash marks a folder: a/b/c/ gives c, and a/b/c.txt gives c.txt.
        if (path.LastIndexOf("/") == path.Length - 1)
        {
            // folder;
            string new_path = path.Substring(0, path.Length - 1);
            return new_path.Substring(new_path.LastIndexOf("/") + 1,
                new_path.Length - new_path.LastIndexOf("/") - 1);
        }
        else
        {
            return path.Substring(path.LastIndexOf("/") + 1, path.Length - path.LastIndexOf("/") - 1);
        }
    }

    public static string GetExtNameFromS3Path(string path)
    {
        if (path.LastIndexOf("/") == path.Length - 1)
        {
            //folder
            string new_path = path.Substring(0, path.Length - 1);
            // Takes the text after the last dot, so a/b.txt gives txt; with no dot the whole path
            // comes back, minus a folder's trailing slash.
            return new_path.Substring(new_path.LastIndexOf(".") + 1,
                new_path.Length - new_path.LastIndexOf(".") - 1);
        }
        else
        {
            return path.Substring(path.LastIndexOf(".") + 1,
                path.Length - path.LastIndexOf(".") - 1);
        }
    }

    public static string TrimEndPath(string path)
    {
        string path_new =
            path.TrimEnd(Path.AltDirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        return path_new;
    }

    //file
    public static string GetFileNameLocal(string path)
    {
        return Path.GetFileName(path);
    }

    public static string GenLocalPathFile(string parentFolder, string pathFile, string localPath)
    {
        // Parent /root/, file /root/x/z/y.txt and local path C:\dl\ give C:\dl\x\z. The local path
        // is joined by plain concatenation, so it needs its own trailing separator.
        string name = GetNameFolderFormPathS3(parentFolder, pathFile);

        name = Utils.GetPathParentFolder(name);

        name = Utils.FormatUrlToBackward(name);
        
        return localPath + name;
    }

    public static void CreateEmptyFolderDownload(string parentFolder, string pathFile, string localPath)
    {
        // Creates the local folder that GenLocalPathFile would name for the same arguments, if it
        // does not exist yet.
        string name = GetNameFolderFormPathS3(parentFolder, pathFile);

        name = Utils.GetPathParentFolder(name);

        name = Utils.FormatUrlToBackward(name);

        if (!Directory.Exists(localPath + name))
        {
            Directory.CreateDirectory(localPath + name);    
        }
    }

    public static List<string> GetAllSubFolderFromLocalPath(string localPath, string folderDestination)
    {
        List<string> lsDir = new List<string>();
        foreach (string path in Directory.GetDirectories(localPath, "*", SearchOption.AllDirectories))
        {
            // Strips the source path by length, so source C:\src and folder C:\src\a\b give /a/b.
            // Destination /docs then gives /docs/src/a/b, and destination / gives /src/a/b.
            string name = GetRawPathFormPathS3(localPath, path);
            name = Utils.FormatUrlToForward(name);
            if (folderDestination != "/")
            {
                name = folderDestination + "/" + new DirectoryInfo(localPath).Name + name;
            }
            else
            {
                name = "/" + new DirectoryInfo(localPath).Name + name;
            }

            lsDir.Add(name);
        }

        return lsDir;
    }

    public static List<UploadFileObject> GetAllFilesFromLocalPath(string localPath, string folderDestination)
    {
        List<UploadFileObject> lsFile = new List<UploadFileObject>();

        foreach (string path in Directory.GetFiles(localPath, "*", SearchOption.AllDirectories))
        {
            UploadFileObject upf = new UploadFileObject();
            upf.LocalPath = path;
            // Uses the same key shape as the folder listing: C:\src\a\f.txt under /docs becomes
            // /docs/src/a/f.txt, and the local path is kept for reading the file.
            string name = GetRawPathFormPathS3(localPath, path);
            name = Utils.FormatUrlToForward(name);
            if (folderDestination != "/")
            {
                name = folderDestination + "/" + new DirectoryInfo(localPath).Name + name;
            }
            else
            {
                name = "/" + new DirectoryInfo(localPath).Name + name;
            }

            upf.KeyAwsS3 = name;

            lsFile.Add(upf);
        }

        return lsFile;
    }

    //keep local path
    public static List<string> GetAllSubFolderFromLocalPath_KeepLocalPath(string localPath)
    {
        List<string> lsDir = new List<string>();

        foreach (string path in Directory.GetDirectories(localPath, "*", SearchOption.AllDirectories))
        {
            //path for windown = C:/...
            string pathFolder = path.Replace(":", "");
            pathFolder = "/" + Utils.FormatUrlToForward(pathFolder);
            lsDir.Add(pathFolder);
        }

        return lsDir;
    }

    public static List<UploadFileObject> GetAllFilesFromLocalPath_KeepLocalPath(string localPath)
    {
        List<UploadFileObject> lsFile = new List<UploadFileObject>();


        foreach (string path in Directory.GetFiles(localPath, "*", SearchOption.AllDirectories))
        {
            UploadFileObject upf = new UploadFileObject();
            upf.LocalPath = path;

            // Files follow the same rule, so C:\src\f.txt becomes key /C/src/f.txt.
            string pathFolder = path.Replace(":", "");
            pathFolder = "/" + Utils.FormatUrlToForward(pathFolder);

            upf.KeyAwsS3 = pathFolder;

            lsFile.Add(upf);
        }

        return lsFile;
    }
}
