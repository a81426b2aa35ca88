/*
 * Fills in and checks Machine records for VM creation. It resolves names and OS versions, picks a
 * master image path, builds user image paths under a UNC shared folder, and validates image
 * lengths. It also generates computer, image and target names and matches them.
 * ApplyMemoryDefaults resets a machine to the creating state with fresh names, defaults and
 * timestamps. ApplyCreateFarmReady copies master image data onto a machine and marks it saved and
 * boot-ready when it has a master id. BuildUserImagePath prefers the ImageName that
 * ApplyMemoryDefaults generates, and falls back to the resolved display name.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace TalbeMex.Core;

public static class VmMachineCreateImage
{
    public const int CreatingStatus = 32773;
    public const long DefaultWindowsImageLength = 4L * 1024 * 1024;
    public const long DefaultUbuntuImageLength = 23_297_097_728L;
    /// <summary>
    /// IsPackedUbuntuImageLength uses this as an exclusive upper bound and rejects the legacy
    /// length below as an exact value.
    /// </summary>
    public const long MaxPackedUbuntuImageLength = 100L * 1024 * 1024 * 1024;
    public const long LegacyWubiUbuntuImageLength = 64L * 1024 * 1024 * 1024;
    public const string DefaultSharedFolder = @"192.168.25.213\client-img";
    public const string DefaultName = "My Workstation";
    public const string WindowsOsVersion = "10";
    public const string UbuntuOsVersion = "22.04";

    public static string ResolveName(string? name)
    {
        if (!string.IsNullOrWhiteSpace(name))
        {
            return name.Trim();
        }

        return DefaultName;
    }

    /// <summary>
    /// "Concrete" means the trimmed text starts with a digit, so "22.04" qualifies while "latest",
    /// null or whitespace do not.
    /// </summary>
    public static bool IsConcreteOsVersion(string? osVersion)
    {
        if (string.IsNullOrWhiteSpace(osVersion))
        {
            return false;
        }

        var value = osVersion.Trim();
        return value.Length > 0 && char.IsDigit(value[0]);
    }

    public static string? NormalizeOsVersionFilter(string? osVersion)
    {
        return IsConcreteOsVersion(osVersion) ? osVersion!.Trim() : null;
    }

    /// <summary>
    /// A non-concrete version falls back to the per-OS default: 22.04 for Ubuntu and 10 for every
    /// other kind.
    /// </summary>
    public static string ResolveOsVersion(OperatingSystemKind os, string? osVersion)
    {
        if (IsConcreteOsVersion(osVersion))
        {
            return osVersion!.Trim();
        }

        return os == OperatingSystemKind.Ubuntu ? UbuntuOsVersion : WindowsOsVersion;
    }

    /// <summary>
    /// Ubuntu prefers UbuntuPath and falls back to VhdPath, while other kinds use the reverse
    /// order. Null is returned when the master is null or both paths are blank.
    /// </summary>
    public static string? ResolveMasterPath(OperatingSystemKind os, MasterImage? master)
    {
        if (master is null)
        {
            return null;
        }

        return os == OperatingSystemKind.Ubuntu
            ? FirstPath(master.UbuntuPath, master.VhdPath)
            : FirstPath(master.VhdPath, master.UbuntuPath);
    }

    /// <summary>
    /// Converts to UNC form by trimming, turning '/' into '\', dropping trailing backslashes and
    /// forcing a leading "\\". For example, "server/share/" becomes "\\server\share". Blank input
    /// uses DefaultSharedFolder with the same prefix rule.
    /// </summary>
    public static string NormalizeSharedFolder(string? folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return DefaultSharedFolder.StartsWith(@"\\", StringComparison.Ordinal)
                ? DefaultSharedFolder
                : @"\\" + DefaultSharedFolder.TrimStart('\\');
        }

        var value = folder.Trim().Replace('/', '\\').TrimEnd('\\');
        return value.StartsWith(@"\\", StringComparison.Ordinal) ? value : @"\\" + value.TrimStart('\\');
    }

    /// <summary>
    /// With a UserId the image goes to sharedFolder/UserId/stem+extension, and otherwise it goes
    /// next to the master file. With no master directory it is the bare file name. The extension
    /// comes from UbuntuImageFile.UserImageExtension for the machine's OS and master path.
    /// </summary>
    public static string BuildUserImagePath(Machine machine, string? masterPath)
    {
        ArgumentNullException.ThrowIfNull(machine);
        var extension = UbuntuImageFile.UserImageExtension(machine.OperatingSystem, masterPath);
        var stem = string.IsNullOrWhiteSpace(machine.ImageName) ? ResolveName(machine.Name) : machine.ImageName;
        var fileName = stem + extension;
        if (!string.IsNullOrWhiteSpace(machine.UserId))
        {
            return Path.Combine(NormalizeSharedFolder(machine.SharedVhdxFolder), machine.UserId, fileName);
        }

        var directory = Path.GetDirectoryName(masterPath);
        return string.IsNullOrEmpty(directory) ? fileName : Path.Combine(directory, fileName);
    }

    /// <summary>
    /// Only non-blank master values overwrite the machine's fields. A null master leaves the path
    /// fields untouched, but the length and status steps below still run.
    /// </summary>
    public static Machine ApplyCreateFarmReady(Machine machine, MasterImage? master)
    {
        ArgumentNullException.ThrowIfNull(machine);
        if (master is not null)
        {
            machine.MasterImageId = master.Id;
            if (!string.IsNullOrWhiteSpace(master.Name))
            {
                machine.MasterImageName = master.Name;
            }

            var masterPath = ResolveMasterPath(machine.OperatingSystem, master);
            if (!string.IsNullOrWhiteSpace(masterPath))
            {
                machine.VhdxParentPath = masterPath;
                machine.DownloadPath = masterPath;
                // The path is rebuilt when empty, or when an Ubuntu machine's path does not end in
                // ".ubimg". Any other existing path is kept.
                if (string.IsNullOrWhiteSpace(machine.VhdxPath)
                    || NeedsUbuntuUbimgPath(machine.OperatingSystem, machine.VhdxPath))
                {
                    machine.VhdxPath = BuildUserImagePath(machine, masterPath);
                }
            }
        }

        if (machine.OperatingSystem == OperatingSystemKind.Ubuntu)
        {
            // A positive master length wins over the machine's stored length. Either value still
            // passes through ResolveImageLength, so an invalid Ubuntu length becomes
            // DefaultUbuntuImageLength.
            machine.VhdxLength = ResolveImageLength(machine.OperatingSystem, master?.ImageLength > 0 ? master.ImageLength : machine.VhdxLength);
        }

        // MasterImageId may come from the master above or already be set. At zero or below, Status
        // and BootReady are left unchanged.
        if (machine.MasterImageId > 0)
        {
            machine.Status = MachineStatus.Saved;
            machine.BootReady = true;
        }

        return machine;
    }

    /// <summary>
    /// Returns the first non-blank of the two values, or null if both are blank.
    /// </summary>
    static string? FirstPath(string? left, string? right)
    {
        if (!string.IsNullOrWhiteSpace(left))
        {
            return left;
        }

        return string.IsNullOrWhiteSpace(right) ? null : right;
    }

    static bool NeedsUbuntuUbimgPath(OperatingSystemKind os, string? path)
    {
        return os == OperatingSystemKind.Ubuntu
            && !string.IsNullOrWhiteSpace(path)
            && !path.EndsWith(".ubimg", StringComparison.OrdinalIgnoreCase);
    }

    public static long DefaultImageLength(OperatingSystemKind os)
    {
        return os == OperatingSystemKind.Ubuntu ? DefaultUbuntuImageLength : DefaultWindowsImageLength;
    }

    /// <summary>
    /// For Ubuntu, a stored length is kept only if IsPackedUbuntuImageLength accepts it, so null or
    /// the 64 GiB legacy size yields DefaultUbuntuImageLength. Other kinds keep any positive length
    /// and otherwise get DefaultWindowsImageLength.
    /// </summary>
    public static long ResolveImageLength(OperatingSystemKind os, long? storedLength)
    {
        if (os == OperatingSystemKind.Ubuntu)
        {
            return IsPackedUbuntuImageLength(storedLength) ? storedLength!.Value : DefaultUbuntuImageLength;
        }

        return storedLength is > 0 ? storedLength.Value : DefaultWindowsImageLength;
    }

    /// <summary>
    /// Accepts lengths strictly between 1 MiB and 100 GiB, except exactly 64 GiB. Null fails the
    /// first pattern test.
    /// </summary>
    public static bool IsPackedUbuntuImageLength(long? length)
    {
        return length is > 1024L * 1024
            && length.Value < MaxPackedUbuntuImageLength
            && length.Value != LegacyWubiUbuntuImageLength;
    }

    /// <summary>
    /// An unset (default) package kind maps to DorvoNex.
    /// </summary>
    public static ServiceKind ResolveServiceKind(ServiceKind packageKind)
    {
        return packageKind != default ? packageKind : ServiceKind.DorvoNex;
    }

    /// <summary>
    /// Matching is done on the trimmed name. The pattern has no IgnoreCase option, so lowercase hex
    /// digits do not match.
    /// </summary>
    public static bool IsComputerName(string? name)
    {
        return !string.IsNullOrWhiteSpace(name) && ComputerNamePattern.IsMatch(name.Trim());
    }

    /// <summary>
    /// Five GUID bytes are formatted as uppercase hex in groups of six and four digits, which
    /// always satisfies ComputerNamePattern.
    /// </summary>
    public static string NewComputerName()
    {
        var bytes = Guid.NewGuid().ToByteArray();
        return string.Create(CultureInfo.InvariantCulture, $"IR-{bytes[0]:X2}{bytes[1]:X2}{bytes[2]:X2}-{bytes[3]:X2}{bytes[4]:X2}");
    }

    /// <summary>
    /// If oldImageName occurs anywhere in the path, every occurrence is replaced, ignoring case.
    /// Otherwise only the file name is replaced, keeping its last extension: "d/x/disk.vhdx" with
    /// new name "n" becomes "d/x/n.vhdx". Null or blank input is returned as given.
    /// </summary>
    public static string CloneVhdxPath(string? sourcePath, string oldImageName, string newImageName)
    {
        if (string.IsNullOrWhiteSpace(sourcePath))
        {
            return sourcePath!;
        }

        if (!string.IsNullOrWhiteSpace(oldImageName) && sourcePath.Contains(oldImageName, StringComparison.OrdinalIgnoreCase))
        {
            return sourcePath.Replace(oldImageName, newImageName, StringComparison.OrdinalIgnoreCase);
        }

        var markerIndex = Math.Max(sourcePath.LastIndexOf('\\'), sourcePath.LastIndexOf('/'));
        var fileName = markerIndex >= 0 ? sourcePath[(markerIndex + 1)..] : sourcePath;
        var extensionIndex = fileName.LastIndexOf('.');
        var extension = extensionIndex >= 0 ? fileName[extensionIndex..] : string.Empty;
        var nextFileName = newImageName + extension;
        return markerIndex < 0 ? nextFileName : sourcePath[..(markerIndex + 1)] + nextFileName;
    }

    /// <summary>
    /// Produces "img.{id}.{8 hex}", for example "img.7.0a1b2c3d". IsImageName accepts names of this
    /// shape.
    /// </summary>
    public static string NewImageName(long id)
    {
        return string.Create(CultureInfo.InvariantCulture, $"img.{id}.{GuidSuffix8()}");
    }

    public static string NewTargetName(long id)
    {
        return string.Create(CultureInfo.InvariantCulture, $"tgr.{id}.{GuidSuffix8()}");
    }

    public static bool IsImageName(string? value, long id)
    {
        return MatchesPrefixedGuid(value, "img.", id);
    }

    public static bool IsTargetName(string? value, long id)
    {
        return MatchesPrefixedGuid(value, "tgr.", id);
    }

    /// <summary>
    /// The text must be the prefix, the invariant id and a dot, followed by exactly eight hex
    /// digits of either case. For id 7, "img.7.0A1B2C3D" matches, but "img.70.0a1b2c3d" does not,
    /// because the literal is "img.7.".
    /// </summary>
    static bool MatchesPrefixedGuid(string? value, string prefix, long id)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var literal = prefix + id.ToString(CultureInfo.InvariantCulture) + ".";
        var text = value.Trim();
        if (!text.StartsWith(literal, StringComparison.OrdinalIgnoreCase)
            || text.Length != literal.Length + 8)
        {
            return false;
        }

        return text[literal.Length..].All(Uri.IsHexDigit);
    }

    /// <summary>
    /// The "N" format gives 32 hex digits with no dashes, and the last eight are taken.
    /// </summary>
    static string GuidSuffix8()
    {
        var guid = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
        return guid[^8..];
    }

    static readonly Regex ComputerNamePattern = new("^IR-[0-9A-F]{6}-[0-9A-F]{4}$", RegexOptions.CultureInvariant | RegexOptions.Compiled);

    /// <summary>
    /// Overwrites the machine with creation defaults. The image and target names embed machine.Id,
    /// so Id must be set first. RemoteUser falls back to machine.UserName when userName is blank.
    /// </summary>
    public static Machine ApplyMemoryDefaults(
        Machine machine,
        string? userName,
        string packageId,
        long? masterImageLength,
        ServiceKind packageServiceKind)
    {
        ArgumentNullException.ThrowIfNull(machine);

        var timestamp = DateTimeOffset.UtcNow;
        machine.Name = ResolveName(machine.Name);
        machine.PackageId = packageId;
        machine.PackageName = packageId;
        machine.Status = MachineStatus.Creating;
        machine.ComputerName = NewComputerName();
        machine.ImageName = NewImageName(machine.Id);
        machine.TargetName = NewTargetName(machine.Id);
        // The master length is validated per OS, so an unusable Ubuntu size becomes the default.
        machine.VhdxLength = ResolveImageLength(machine.OperatingSystem, masterImageLength);
        // The raw constant is stored. NormalizeSharedFolder adds the "\\" prefix when the path is
        // built.
        machine.SharedVhdxFolder = DefaultSharedFolder;
        machine.RemoteUser = string.IsNullOrWhiteSpace(userName) ? machine.UserName : userName;
        MachineRemotePassword.Ensure(machine);
        machine.ServiceKind = ResolveServiceKind(packageServiceKind);
        machine.BootReady = false;
        machine.UserShutdown = false;
        machine.Billed = false;
        machine.FixedMac = false;
        machine.FixedRental = false;
        machine.Pooled = false;
        machine.Initialized = false;
        machine.Online = false;
        machine.Deleted = false;

        // One captured timestamp keeps all four time fields identical.
        machine.LoadingTime = timestamp;
        machine.LastActivatedAt = timestamp;
        machine.CreatedAt = timestamp;
        machine.LastModifiedAt = timestamp;
        // Only a null userName keeps the existing value, so an empty or whitespace name still
        // overwrites CreatedBy and LastModifiedBy.
        machine.CreatedBy = userName ?? machine.CreatedBy;
        machine.LastModifiedBy = userName ?? machine.LastModifiedBy;

        return machine;
    }
}
