/*
 * Requires a non-blank string that is either an absolute http or https URL or a path to a file
 * that exists when validation runs. A set ErrorMessage replaces both default messages.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace SollaTro.Core.Attributes;

public class FileOrUrlAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        var input = value as string;

        if (string.IsNullOrWhiteSpace(input))
            return new ValidationResult(ErrorMessage ?? "File or link is required");

        // Check if it's a URL
        if (Uri.TryCreate(input, UriKind.Absolute, out var uri))
        {
            // An absolute URI with another scheme, such as a Windows path that parses as file:,
            // falls through to the disk check below.
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                return ValidationResult.Success;
        }

        // Check if it's a file on disk
        if (File.Exists(input))
            return ValidationResult.Success;

        return new ValidationResult(ErrorMessage ?? "Must be a valid file path or URL");
    }
}
