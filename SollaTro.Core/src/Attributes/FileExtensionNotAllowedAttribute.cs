/*
 * Validates one value by its file extension. It rejects the value when the lower-cased extension
 * is in the blocked list, and lets null and absolute http or https URLs pass with no extension
 * check.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace SollaTro.Core.Attributes;

public class FileExtensionNotAllowedAttribute : ValidationAttribute
{
    private readonly string[] _blockedExtensions;

    public FileExtensionNotAllowedAttribute(params string[] blockedExtensions)
    {
        // Lower-casing here matches the lower-cased extension in IsValid, so ".EXE" blocks
        // "setup.exe". Entries need the leading dot, because Path.GetExtension returns ".exe", not
        // "exe".
        _blockedExtensions = blockedExtensions.Select(e => e.ToLower()).ToArray();
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value == null) return ValidationResult.Success;

        string fileOrPath = value.ToString();
        // Other absolute schemes, such as ftp, are not treated as URLs and fall through to the
        // extension check.
        if (IsUrl(fileOrPath)) return ValidationResult.Success;
        var extension = Path.GetExtension(fileOrPath)?.ToLower();
        if (!string.IsNullOrEmpty(extension) && _blockedExtensions.Contains(extension))
        {
            return new ValidationResult($"File type '{extension}' is not allowed.");
        }
        return ValidationResult.Success;
    }

    private bool IsUrl(string input)
    {
        return Uri.TryCreate(input, UriKind.Absolute, out var uri) &&
               (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
