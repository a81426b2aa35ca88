/*
 * Sets a machine's VHDX path, download path and two backup paths; each is nullable, so any may be
 * omitted.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class UpdateVhdxPathRequest : BaseRequest
    {
        public long MachineId { get; set; }

        public string? VhdxPath { get; set; }

        public string? DownloadPath { get; set; }
        
        public string? VhdxPathBackup { get; set; }
        
        public string? VhdxPathBackup2 { get; set; }
    }
}
