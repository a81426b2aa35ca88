/*
 * Base for ticket responses, using a lowercase success flag and error string instead of Result.
 */
namespace SollaTro.Core.Entity.Response
{
    public class BaseTicketResponse
    {
        public bool success { get; set; }
        public string error { get; set; }
    }
}
