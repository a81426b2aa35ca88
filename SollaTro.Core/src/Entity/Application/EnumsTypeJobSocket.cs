/*
 * Job type codes with explicit integer values, where 7 and 8 are skipped.
 */
namespace SollaTro.Core.Entity.Application;

public enum EnumsTypeJobSocket : int
{
    DONE = 0, UPLOAD = 1, DELETE = 2,
    CREATE_FOLDER = 3, ZIP = 4, RENAME = 5,
    SYNC_FOLDER = 6, CLEANED_OUTPUT_S3 = 9
}
