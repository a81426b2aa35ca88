/*
 * Overrides the error indexer to run DataAnnotations attribute validation on the named property,
 * returning only the first error message and mirroring it into ErrorCollection.
 */
using System.ComponentModel.DataAnnotations;

namespace SollaTro.Core.Dto;

public class BaseDtoWithAttributeValidate : BaseDto
{
    public override string this[string columnName]
    {
        get
        {
            string resultMessage = string.Empty;

            // Create context.
            var context = new ValidationContext(this)
            {
                MemberName = columnName
            };

            // Store results.
            var results = new List<ValidationResult>();

            // Validate.
            Validator.TryValidateProperty(GetType().GetProperty(columnName)?.GetValue(this), context, results);

            if (results.Any())
            {
                resultMessage = results.First().ErrorMessage;
            }

            // A valid property is still recorded with an empty string, so a key that had an error
            // is cleared rather than removed.
            if (ErrorCollection.ContainsKey(columnName))
                ErrorCollection[columnName] = resultMessage;

            else if (resultMessage != null)
                ErrorCollection.Add(columnName, resultMessage);

            return resultMessage;
        }
    }
}
