/*
 * A keyword and a folder path for a storage search.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class SearchStorageXRequest : BaseRequest
	{
		public string Keyword { get; set; }

		public string FolderPath { get; set; }	
	}
}
