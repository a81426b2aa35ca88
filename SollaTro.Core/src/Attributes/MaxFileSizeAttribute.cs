/*
 * Checks that a string property naming an existing file is no larger than a limit given in
 * megabytes. Null, non-string and blank values pass, and so do paths with no file on disk, so only
 * real files are measured.
 */
using System.ComponentModel.DataAnnotations;

namespace SollaTro.Core.Attributes;

public class MaxFileSizeAttribute : ValidationAttribute
{
    private readonly long _maxBytes;

    public MaxFileSizeAttribute(int maxMb)
    {
        // Computed in long, so 3000 MB gives 3,145,728,000 bytes without int overflow.
        _maxBytes = maxMb * 1024L * 1024L;
    }

    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        if (value == null)
            return ValidationResult.Success;

        if (value is not string fileNameOrPath || string.IsNullOrWhiteSpace(fileNameOrPath))
            return ValidationResult.Success;

        if (File.Exists(fileNameOrPath))
        {
            var fileInfo = new FileInfo(fileNameOrPath);
            if (fileInfo.Length > _maxBytes)
            {
                return new ValidationResult($"File size must be less than {_maxBytes / 1024 / 1024} MB");
            }
        }

        return ValidationResult.Success;
    }
}
