using System.ComponentModel.DataAnnotations;

namespace SollaTro.Core.Attributes;

/// <summary>
/// Accepts null or any value whose string form is an absolute http or https URL.
/// </summary>
public class UrlValidationAttribute: ValidationAttribute
{
    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        if (value == null)
        {
            return ValidationResult.Success;
        }

        // Non-string values are checked through their ToString form, so an empty string fails
        // here.
        var url = value.ToString();

        if (IsValidUrl(url))
        {
            return ValidationResult.Success;
        }
        else
        {
            return new ValidationResult("Invalid URL format.");
        }
    }

    /// <summary>
    /// Relative URLs and other schemes such as ftp or file are rejected.
    /// </summary>
    private bool IsValidUrl(string url)
    {
        // Simple validation: Check if the URL is an absolute URL and uses the 'http' or 'https' scheme
        return Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult) &&
               (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
    }
}
