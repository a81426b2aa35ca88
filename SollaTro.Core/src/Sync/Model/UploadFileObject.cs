/*
 * Pairs a local file path with the key used for AWS S3 storage.
 */
namespace SollaTro.Core.Sync.Model
{
    public class UploadFileObject
    {
        public string? LocalPath { get; set; }
        public string? KeyAwsS3 { get; set; }
    }

}
