/*
 * Validates a string property that holds a local file path as an image. Null values, non-string
 * values, blank values and paths with no existing file all pass. Otherwise the extension must be
 * in a fixed list and the file size must be within the configured limit.
 */
using System.ComponentModel.DataAnnotations;

namespace SollaTro.Core.Attributes;

public class ImageFileAttribute : ValidationAttribute
{
    private readonly long _maxBytes;
    private readonly string[] _allowedExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp" };

    public ImageFileAttribute(int maxMb = 50)
    {
        // The multiplication runs in long, so the default of 50 gives 52,428,800 bytes, and large
        // megabyte counts do not overflow int.
        _maxBytes = maxMb * 1024L * 1024L;
    }

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value == null)
            return ValidationResult.Success;

        if (value is not string filePath || string.IsNullOrWhiteSpace(filePath))
            return ValidationResult.Success;

        if (!File.Exists(filePath))
            return ValidationResult.Success;

        // Lowercasing lets ".JPG" match the list, and a path with no extension matches no entry
        // and fails.
        var extension = Path.GetExtension(filePath)?.ToLower();
        if (!_allowedExtensions.Contains(extension))
        {
            return new ValidationResult($"Only image files are allowed (.jpg, .png, ...)");
        }

        var fileInfo = new FileInfo(filePath);
        if (fileInfo.Length > _maxBytes)
        {
            return new ValidationResult($"Image must be less than {_maxBytes / 1024 / 1024} MB");
        }

        return ValidationResult.Success;
    }
}
