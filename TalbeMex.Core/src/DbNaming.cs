using System.Text;

namespace TalbeMex.Core;

// Converts class and property names to snake_case table/column names.
//   "BillingReports"                 → "billing_reports"
//   "OfflineMode"                    → "offline_mode"
//   "ID"                             → "id"                    (consecutive caps)
//   "CUSTOMERID"                     → "customerid"            (consecutive caps, no split)
//   "FirstName"                      → "first_name"
//   "VM_MACHINE_RUN_BILLING_REPORTS" → "vm_machine_run_billing_reports"
//   "CONV_TIMESTAMP_TO_ZONE"         → "conv_timestamp_to_zone" (already snake — left as-is)
public static class DbNaming
{
    public static string ToSnakeCase(string value)
    {
        // Null or empty input is returned as is.
        if (string.IsNullOrEmpty(value))
            return value;

        var sb = new StringBuilder(value.Length + 8);
        // Non-upper characters, including underscores and digits, are copied unchanged, so snake
        // names pass through.
        for (var i = 0; i < value.Length; i++)
        {
            var ch = value[i];
            // An initial capital never gets an underscore, because hasPrev is false at index zero.
            if (char.IsUpper(ch))
            {
                var hasPrev = i > 0;
                var nextLower = i + 1 < value.Length && char.IsLower(value[i + 1]);
                var prevLower = hasPrev && char.IsLower(value[i - 1]);
                var prevUpper = hasPrev && char.IsUpper(value[i - 1]);

                // split camelCase: "BillingReports" → "billing_reports"
                // split at acronym end: "HTTPServer" → "http_server"
                if (prevLower || (prevUpper && nextLower))
                    sb.Append('_');

                sb.Append(char.ToLowerInvariant(ch));
            }
            else
            {
                sb.Append(ch);
            }
        }
        return sb.ToString();
    }
}
