/*
 * Fails a string property when it equals, ignoring case, any non-blank public instance property
 * named in the constructor. The names are checked in the order given, and the first match decides
 * the error.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SollaTro.Core.Attributes;

/// <summary>
/// Validation attribute that checks if the property value is different from another property.
/// </summary>
public class NotDuplicateWithAttribute: ValidationAttribute
{
    private readonly string[] _otherProperties;

    public NotDuplicateWithAttribute(params string[] otherProperties)
    {
        _otherProperties = otherProperties;
    }

    protected override ValidationResult? IsValid(object? value, ValidationContext context)
    {
        var current = value as string;
        if (string.IsNullOrWhiteSpace(current))
            return ValidationResult.Success; // Let [Required] handle blank values

        var instance = context.ObjectInstance;
        var type = instance.GetType();

        foreach (var prop in _otherProperties)
        {
            // A name that matches no public instance property is skipped rather than treated as an
            // error.
            var otherProperty = type.GetProperty(prop, BindingFlags.Instance | BindingFlags.Public);
            if (otherProperty == null) continue;

            // A non-string value becomes null through the cast, so it never counts as a duplicate.
            var otherValue = otherProperty.GetValue(instance) as string;
            if (!string.IsNullOrWhiteSpace(otherValue) && string.Equals(current, otherValue, StringComparison.OrdinalIgnoreCase))
            {
                // An ErrorMessage set on the attribute replaces the default text, which names the
                // first matching property, such as "Must not duplicate Username".
                return new ValidationResult(ErrorMessage ?? $"Must not duplicate {prop}");
            }
        }

        return ValidationResult.Success;
    }
}
