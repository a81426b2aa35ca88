/*
 * Response that delivers the RDP file content as raw bytes in Data.
 */
namespace SollaTro.Core.Entity.Response
{
    public class DownloadRdpFileResponse : BaseResponse
    {
        public byte[] Data { get; set; }
    }
}
