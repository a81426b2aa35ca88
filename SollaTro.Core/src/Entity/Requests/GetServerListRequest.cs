/*
 * Asks for the servers available to one package id.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class GetServerListRequest : BaseRequest
	{		
		public string PackageId { get; set; }
	}
}
